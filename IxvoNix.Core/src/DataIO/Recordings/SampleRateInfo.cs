using System.Globalization;
using System.Text.RegularExpressions;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// One sample-rate line of a COMTRADE configuration: rate in Hz and number of the last sample at
    /// that rate.
    /// </summary>
    public class SampleRateInfo
    {
        private static readonly string SAMPLE_RATE_REGEX_PATTERN = @"^(?<SampleRate>[\d|\.]*?),(?<NumberOfLastSample>\d*?)$";
        private const string COMTRADE_LINE_TERMINATION = "\r\n";

        public double SampleRate { get; set; }
        public int NumberOfLastSample { get; set; }

        public override string ToString()
        {
            return $"{SampleRate.ToString(CultureInfo.InvariantCulture)},{NumberOfLastSample}{COMTRADE_LINE_TERMINATION}";
        }

        /// <summary>
        /// A line that does not match gives null.
        /// </summary>
        public static SampleRateInfo Parse(string sampleRateLine)
        {
            var match = Regex.Match(sampleRateLine.Trim(), SAMPLE_RATE_REGEX_PATTERN);
            if (!match.Success)
                return null;

            return new SampleRateInfo()
            {
                SampleRate = double.Parse(match.Groups["SampleRate"].Value, CultureInfo.InvariantCulture),
                NumberOfLastSample = int.Parse(match.Groups["NumberOfLastSample"].Value)
            };
        }
    }
}
