using System;
using System.Linq;
using System.Text;
using Common.Library;
using IxvoNix.Core.DataIO.Recordings;

namespace IxvoNix.Core.DataIO.Comtrade
{
    /// <summary>
    /// Writes COMTRADE configuration (.cfg) and ASCII data (.dat) text with CRLF line ends.
    /// </summary>
    public class StandardComtradeWriteStrategy : IComtradeWriteStrategy
    {
        // Constants
        protected const string COMTRADE_LINE_TERMINATION = "\r\n";
        protected const string VALUES_SEPRATOR = ", ";
        protected const string COMTRADE_VERSION = "1999";
        protected const string ASCII_FILE_TYPE = "ASCII";
        protected const short DIGITAL_HIGH_STATE_INT = 1;
        protected const short DIGITAL_LOW_STATE_INT = 0;
        protected const short FILLER_VALUE = -32768;

        public string CreateConfigurationFileContent(ComtradeRecording recording)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"{recording.StationName},{recording.DeviceId},{COMTRADE_VERSION}{COMTRADE_LINE_TERMINATION}");

            // Counts are padded to two digits, e.g. 3 analog and 2 digital gives "05,03A,02D".
            var channelsLine = recording.NumOfChannels.ToString("00") + "," +
                               recording.NumOfAnalogChannels.ToString("00") + "A," +
                               recording.NumOfDigitalChannels.ToString("00") + "D" + 
                               COMTRADE_LINE_TERMINATION;

            sb.Append(channelsLine);

            foreach (AnalogDataSet analog in recording.AnalogChannels.Cast<AnalogDataSet>())
            {
                sb.Append(analog.ToString());
            }
            foreach (DigitalDataSet digital in recording.DigitalChannels.Cast<DigitalDataSet>())
            {
                sb.Append(digital.ToString());
            }

            sb.Append($"{recording.Frequency}{COMTRADE_LINE_TERMINATION}");
            sb.Append($"{recording.NRates}{COMTRADE_LINE_TERMINATION}");
            // NRates must not be larger than SampleRates.Count, or the index throws.
            for (int i = 0; i < recording.NRates; ++i)
            {
                sb.Append($"{recording.SampleRates[i].SampleRate},{recording.SampleRates[i].NumberOfLastSample}{COMTRADE_LINE_TERMINATION}");
            }

            // Day comes first and the fraction is in microseconds, e.g.
            // "05/03/2021,14:07:09.123456".
            sb.Append(recording.StartTime.ToString("dd'/'MM'/'yyyy,HH:mm:ss.ffffff") + COMTRADE_LINE_TERMINATION);
            sb.Append(recording.TriggerTime.ToString("dd'/'MM'/'yyyy,HH:mm:ss.ffffff") + COMTRADE_LINE_TERMINATION);
            sb.Append($"{ASCII_FILE_TYPE}{COMTRADE_LINE_TERMINATION}");

            sb.Append($"{recording.TimeMultiplier}{COMTRADE_LINE_TERMINATION}");

            return sb.ToString();
        }

        // Assumptions:
        // - There is at least 1 analog or digital channel.
        // - At least one sampling interval is defined.
        // - Each analog channel should contain the same amount of samples. Therefore, every row in .dat file contains n samples, where n is equal to the number of analog channels, plus 2 (for sample number and timestamp)
        // - Each digital channel should contain the same amount of samples. Therefore, every row in .dat file contains n bits, where n is equal to the number of digital channels, plus 2 (for sample number and timestamp)

        public string CreateDataFileContent(ComtradeRecording recording)
        {
            StringBuilder sb = new StringBuilder();

            // Assumption, each line is sampled at the same rate so we assume that only one sample rate format is there.
            var samplingRateInfo = recording.SampleRates.FirstOrDefault();
            // Only the first rate is used, so all channels are taken to share it. With no rates,
            // FirstOrDefault gives a default value, and a zero rate makes the interval infinite.
            var sampleRate = samplingRateInfo.SampleRate;
            var numberOfSamples = samplingRateInfo.NumberOfLastSample;

            // The interval is in microseconds, rounded, e.g. 1000 Hz → 1000 and 3000 Hz → 333. The
            // rounding error adds up over the rows.
            var interval = (ulong)Math.Round((1 / sampleRate) * 1000 * 1000, 0);
            ulong timestamp = 0;
            var analogChannels = recording.AnalogChannels;
            var digitalChannels = recording.DigitalChannels;

            // The sample numbers start at 1 while the timestamps start at 0.
            for (int row = 0; row < numberOfSamples; row++)
            {
                // Insert sample number and timestamp
                sb.Append(StringUtils.PrintWithConstantLength(row + 1, 6) + VALUES_SEPRATOR);
                sb.Append(StringUtils.PrintWithConstantLength(timestamp, 6) + VALUES_SEPRATOR);

                timestamp += interval;

                // Insert analog data    
                if (recording.NumOfAnalogChannels > 0)
                {
                    for (int i = 0; i < recording.NumOfAnalogChannels - 1; ++i)
                    {
                        sb.Append(StringUtils.PrintWithConstantLength((double)analogChannels[i][row], 6) + VALUES_SEPRATOR);
                    }

                    // Last analog channle has different appending according to existence of digital channels
                    sb.Append(StringUtils.PrintWithConstantLength((double)analogChannels[recording.NumOfAnalogChannels - 1][row], 6) + (recording.NumOfDigitalChannels > 0 ? VALUES_SEPRATOR : string.Empty));
                }

                // Insert digital data    
                if (recording.NumOfDigitalChannels > 0)
                {
                    for (int i = 0; i < recording.NumOfDigitalChannels - 1; ++i)
                    {
                        // Any positive value is written as 1; zero or negative is written as 0.
                        sb.Append(((int)((digitalChannels[i][row]) > 0 ? DIGITAL_HIGH_STATE_INT : DIGITAL_LOW_STATE_INT)) + VALUES_SEPRATOR);
                    }

                    // Last digital channel should not contain VALUES_SEPRATOR at the end
                    sb.Append(((int)((digitalChannels[recording.NumOfDigitalChannels - 1][row]) > 0 ? DIGITAL_HIGH_STATE_INT : DIGITAL_LOW_STATE_INT)));
                }

                sb.Append(COMTRADE_LINE_TERMINATION);
            }

            return sb.ToString();
        }
    }
}
