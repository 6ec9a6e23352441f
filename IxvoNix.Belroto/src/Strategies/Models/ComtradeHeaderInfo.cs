/*
 * Turns COMTRADE configuration text into a ComtradeHeaderInfo by parsing lines in a fixed order.
 * The order is: station line, channel counts, analog then digital channel lines, frequency, rate
 * count and rates, start and trigger times, file type and time multiplier. Each position after the
 * second line is computed from counts parsed earlier, so the calls in Parse must keep their order.
 * Malformed required lines throw, while time lines that don't match and a missing multiplier leave
 * existing values or give 1.0.
 */
using Common.Library;
using IxvoNix.Core.DataIO.Recordings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxvoNix.Belroto.Strategies.Models
{
    public class ComtradeHeaderInfo : ComtradeRecording
    {
        /// <summary>
        /// Matches text such as 'Station,33,1999': DeviceId and ComtradeRevYear are digit runs that
        /// may be empty, and anything after the year is ignored.
        /// </summary>
        protected static readonly string CONFIG_HEADER_REGEX_PATTERN = @"^(?<StationName>.*?),(?<DeviceId>\d*?),(?<ComtradeRevYear>\d*).*";
        /// <summary>
        /// Matches text such as '12,8A,4D', giving the total, then the analog and digital counts.
        /// </summary>
        protected static readonly string CHANNELS_COUNT_REGEX_PATTERN = @"^(?<NumOfChannels>\d*?),(?<NumOfAnalogChannels>\d*?)A,(?<NumOfDigitalChannels>\d*?)D";
        protected static readonly string FREQUENCY_REGEX_PATTERN = @"^(?<Frequency>\d*?)";
        protected static readonly string NRATES_REGEX_PATTERN = @"^(?<NRates>\d*?)";
        protected static readonly string FILETYPE_REGEX_PATTERN = @"^(?<FileType>\w*)";
        /// <summary>
        /// Expects dd/mm/yyyy,hh:mm:ss with an optional fraction, day before month, anchored at the
        /// end of the line.
        /// </summary>
        protected static readonly string TRIGGER_TIME_REGEX_PATTERN = @"(?<Day>\d{1,2})/(?<Month>\d{1,2})/(?<Year>\d{4}),(?<Hour>\d{1,2}):(?<Minute>\d{1,2}):(?<Second>[\d|.]*)$";
        private const string COMTRADE_LINE_TERMINATION = "\r\n";

        public int ComtradeRevYear { get; set; }
        public Enums.FILE_TYPE FileType { get; set; }

        public static ComtradeHeaderInfo Parse(string headerFileContent)
        {
            var ci = new ComtradeHeaderInfo();
            // Splitting on the characters \r and \n with RemoveEmptyEntries drops blank lines, so
            // indexes count only non-empty lines, and LF-only text splits as well.
            var headerLines = headerFileContent.Split(COMTRADE_LINE_TERMINATION.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            ci.ParseFirstLineInto(headerLines.ElementAtOrDefault(0));
            ci.ParseSecondLineInto(headerLines.ElementAtOrDefault(1));
            // Uses the counts set by ParseSecondLineInto, so that call must come first; analog
            // lines start at index 2 and digital lines follow them.
            ci.ParseAnalogChannelsInfo(headerLines.Skip(2).Take(ci.NumOfAnalogChannels));
            ci.ParseDigitalChannelsInfo(headerLines.Skip(2 + ci.NumOfAnalogChannels).Take(ci.NumOfDigitalChannels));

            int baseIndex = 2 + ci.NumOfChannels;
            // ElementAtOrDefault returns null past the end, and a null line makes Trim in
            // ParseFrequency or ParseNRates throw NullReferenceException.
            ci.ParseFrequency(headerLines.ElementAtOrDefault(baseIndex));
            ci.ParseNRates(headerLines.ElementAtOrDefault(baseIndex + 1));
            ci.ParseSampleRates(headerLines.Skip(baseIndex + 2).Take(ci.NRates));

            var startTimeIndex = 2 + baseIndex + Math.Max(ci.NRates, 1);

            ci.ParseStartAndTriggerTimes(headerLines.ElementAtOrDefault(startTimeIndex), headerLines.ElementAtOrDefault(startTimeIndex + 1));

            var fileTypeIndex = startTimeIndex + 2;
            ci.ParseFileType(headerLines.ElementAtOrDefault(fileTypeIndex));
            ci.ParseTimestampMultiplicationFactor(headerLines.ElementAtOrDefault(fileTypeIndex + 1));
            return ci;
        }

        /// <summary>
        /// An absent or empty line gives 1.0; otherwise the trimmed text is parsed with invariant
        /// culture, and a malformed number throws FormatException.
        /// </summary>
        private void ParseTimestampMultiplicationFactor(string timestampMultiplierLine)
        {
            if (!string.IsNullOrEmpty(timestampMultiplierLine))
            {
                TimeMultiplier = double.Parse(timestampMultiplierLine.Trim(), CultureInfo.InvariantCulture);
            }
            else
            {
                TimeMultiplier = 1.0;
            }
        }

        /// <summary>
        /// The pattern can match empty, so any non-null line succeeds. Only a leading word exactly
        /// equal to upper-case 'BINARY' gives BINARY; anything else, including 'binary', gives
        /// ASCII. A null line makes Regex.Match throw ArgumentNullException.
        /// </summary>
        private void ParseFileType(string fileTypeLine)
        {
            var fileTypeMatch = Regex.Match(fileTypeLine, FILETYPE_REGEX_PATTERN);

            if (!fileTypeMatch.Success)
                throw new ArgumentException("Invalid file type ComtradeHeaderInfo in ParseFileType");

            this.FileType = (string.Compare(fileTypeMatch.Groups["FileType"].Value, "BINARY") == 0 ?
                                        Enums.FILE_TYPE.BINARY :
                                        Enums.FILE_TYPE.ASCII);
        }

        /// <summary>
        /// A null line makes Regex.Match throw. A line needs some text, a comma, an optional digit
        /// run and another comma, or ArgumentException is thrown.
        /// </summary>
        private void ParseFirstLineInto(string firstLineOfConfig)
        {
            var configHeaderMatch = Regex.Match(firstLineOfConfig, CONFIG_HEADER_REGEX_PATTERN);

            if (!configHeaderMatch.Success)
                throw new ArgumentException("Invalid header sequence in ComtradeHeaderInfo in ParseFirstLineInto");

            this.StationName = configHeaderMatch.Groups["StationName"].Value;
            this.DeviceId = ParserUtils.ParseIntSafely(configHeaderMatch.Groups["DeviceId"].Value);
            this.ComtradeRevYear = ParserUtils.ParseIntSafely(configHeaderMatch.Groups["ComtradeRevYear"].Value);
        }

        private void ParseSecondLineInto(string secondLineOfConfig)
        {
            var channelsCountMatch = Regex.Match(secondLineOfConfig, CHANNELS_COUNT_REGEX_PATTERN);

            if (!channelsCountMatch.Success)
                throw new ArgumentException("Invalid channels sequence in ComtradeHeaderInfo in ParseSecondLineInto");

            this.NumOfChannels = ParserUtils.ParseIntSafely(channelsCountMatch.Groups["NumOfChannels"].Value);
            this.NumOfAnalogChannels = ParserUtils.ParseIntSafely(channelsCountMatch.Groups["NumOfAnalogChannels"].Value);
            this.NumOfDigitalChannels = ParserUtils.ParseIntSafely(channelsCountMatch.Groups["NumOfDigitalChannels"].Value);
        }

        /// <summary>
        /// If the file has fewer lines than the counts claim, Take yields fewer lines and the array
        /// is simply shorter.
        /// </summary>
        private void ParseAnalogChannelsInfo(IEnumerable<string> analogChannelsLines)
        {
            var channelsInfoArray = new AnalogDataSet[analogChannelsLines.Count()];

            analogChannelsLines.Indexed((line, i) =>
            {
                channelsInfoArray[i] = AnalogDataSet.Parse(line);
            });

            this.AnalogChannels = channelsInfoArray;
        }

        private void ParseDigitalChannelsInfo(IEnumerable<string> digitalChannelsLines)
        {
            var channelsInfoArray = new DigitalDataSet[digitalChannelsLines.Count()];

            digitalChannelsLines.Indexed((line, i) =>
            {
                channelsInfoArray[i] = DigitalDataSet.Parse(line);
            });

            this.DigitalChannels = channelsInfoArray;
        }

        /// <summary>
        /// int.Parse uses the current culture and throws on null or non-numeric text; the result
        /// decides how many sample-rate lines are read.
        /// </summary>
        private void ParseNRates(string nratesLine)
        {
            this.NRates = int.Parse(nratesLine.Trim());
        }

        /// <summary>
        /// Invariant culture keeps '50.0' valid whatever the machine's decimal separator.
        /// </summary>
        private void ParseFrequency(string frequencyLine)
        {
            this.Frequency = double.Parse(frequencyLine.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// SampleRateInfo.Parse returns null for a line that doesn't match, so entries in
        /// SampleRates may be null.
        /// </summary>
        private void ParseSampleRates(IEnumerable<string> sampleRatesLines)
        {
            var channelsInfoArray = new SampleRateInfo[sampleRatesLines.Count()];

            sampleRatesLines.Indexed((line, i) =>
            {
                channelsInfoArray[i] = SampleRateInfo.Parse(line);
            });

            this.SampleRates = channelsInfoArray;
        }

        /// <summary>
        /// A line that doesn't match leaves the previous StartTime or TriggerTime unchanged, and a
        /// null line makes Regex.Match throw. The parsed parts go straight into the DateTime
        /// constructor, which throws for values such as month 13.
        /// </summary>
        private void ParseStartAndTriggerTimes(string startTimeLine, string triggerTimeLine)
        {
            var startTimeMatch = Regex.Match(startTimeLine, TRIGGER_TIME_REGEX_PATTERN);
            if (startTimeMatch.Success)
            {
                var year = int.Parse(startTimeMatch.Groups["Year"].Value);
                var month = int.Parse(startTimeMatch.Groups["Month"].Value);
                var day = int.Parse(startTimeMatch.Groups["Day"].Value);
                var hour = int.Parse(startTimeMatch.Groups["Hour"].Value);
                var minute = int.Parse(startTimeMatch.Groups["Minute"].Value);
                var seconds = double.Parse(startTimeMatch.Groups["Second"].Value, CultureInfo.InvariantCulture);
                // Seconds keep a fraction, kept to the microsecond the CFG holds, so "12.3456" gives
                // 12 s 345 ms 600 µs.
                var secondsPart = (int)Math.Truncate(seconds);
                var microsecondsPart = Math.Round((seconds - secondsPart) * 1000000);
                this.StartTime = new DateTime(year, month, day, hour, minute, secondsPart).AddMicroseconds(microsecondsPart);
            }

            var triggerTimeMatch = Regex.Match(triggerTimeLine, TRIGGER_TIME_REGEX_PATTERN);
            if (triggerTimeMatch.Success)
            {
                var year = int.Parse(triggerTimeMatch.Groups["Year"].Value);
                var month = int.Parse(triggerTimeMatch.Groups["Month"].Value);
                var day = int.Parse(triggerTimeMatch.Groups["Day"].Value);
                var hour = int.Parse(triggerTimeMatch.Groups["Hour"].Value);
                var minute = int.Parse(triggerTimeMatch.Groups["Minute"].Value);
                var seconds = double.Parse(triggerTimeMatch.Groups["Second"].Value, CultureInfo.InvariantCulture);
                var secondsPart = (int)Math.Truncate(seconds);
                var microsecondsPart = Math.Round((seconds - secondsPart) * 1000000);
                this.TriggerTime = new DateTime(year, month, day, hour, minute, secondsPart).AddMicroseconds(microsecondsPart);
            }
        }
    }
}
