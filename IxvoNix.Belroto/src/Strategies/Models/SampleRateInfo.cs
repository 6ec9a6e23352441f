/*
 * Holds one COMTRADE sample-rate line, a rate and the number of the last sample at that rate;
 * ToString writes the 'rate,last' form with a CRLF ending, and Parse reads it back.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace IxvoNix.Belroto.Strategies.Models
{
    public class SampleRateInfo
    {
        /// <summary>
        /// '3200,65535' matches. Either field may match empty, so '3200,' matches, but int.Parse
        /// then throws FormatException.
        /// </summary>
        private static readonly string SAMPLE_RATE_REGEX_PATTERN = @"^(?<SampleRate>[\d|\.]*?),(?<NumberOfLastSample>\d*?)$";
        private const string COMTRADE_LINE_TERMINATION = "\r\n";

        public double SampleRate { get; set; }
        public int NumberOfLastSample { get; set; }

        public override string ToString()
        {
            return $"{SampleRate},{NumberOfLastSample}{COMTRADE_LINE_TERMINATION}";
        }

        public static SampleRateInfo Parse(string digitalInfoLine)
        {
            var analogInfoMatch = Regex.Match(digitalInfoLine, SAMPLE_RATE_REGEX_PATTERN);

            // A line not in this form yields null instead of throwing, and callers receive that
            // null.
            if (!analogInfoMatch.Success)
                return null;

            return new SampleRateInfo()
            {
                SampleRate = double.Parse(analogInfoMatch.Groups["SampleRate"].Value, CultureInfo.InvariantCulture),
                NumberOfLastSample = int.Parse(analogInfoMatch.Groups["NumberOfLastSample"].Value)
            };
        }
    }
}
