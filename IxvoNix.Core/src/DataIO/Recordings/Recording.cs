using System;
using System.Linq;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// A recording as the program lists it: the COMTRADE description with a header text for lists,
    /// the time it spans and the index of the trigger sample.
    /// </summary>
    public class Recording : ComtradeRecording
    {
        public string Header { get; set; }
        public TimeSpan Span { get; set; }
        public int TriggerAddress { get; set; }

        /// <summary>
        /// A recording with the description and channels of info; the header is made of index and
        /// the start time, and span and trigger address follow from the first sample rate.
        /// </summary>
        public static Recording CreateFrom(ComtradeRecording info, int index)
        {
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            var sampleRate = info.SampleRates?.FirstOrDefault();
            var recording = new Recording()
            {
                StationName = info.StationName,
                DeviceId = info.DeviceId,
                NumOfChannels = info.NumOfChannels,
                NumOfAnalogChannels = info.NumOfAnalogChannels,
                NumOfDigitalChannels = info.NumOfDigitalChannels,
                Frequency = info.Frequency,
                NRates = info.NRates,
                SampleRates = info.SampleRates,
                StartTime = info.StartTime,
                TriggerTime = info.TriggerTime,
                TimeMultiplier = info.TimeMultiplier,
                Header = $"{index} - {info.StartTime:yyyy.MM.dd HH:mm:ss}",
            };
            recording.AnalogChannels = info.AnalogChannels;
            recording.DigitalChannels = info.DigitalChannels;

            if (sampleRate != null && sampleRate.SampleRate > 0)
            {
                recording.Span = TimeSpan.FromSeconds(sampleRate.NumberOfLastSample / sampleRate.SampleRate);
                recording.TriggerAddress = (int)Math.Round((info.TriggerTime - info.StartTime).TotalSeconds * sampleRate.SampleRate);
            }

            return recording;
        }
    }
}
