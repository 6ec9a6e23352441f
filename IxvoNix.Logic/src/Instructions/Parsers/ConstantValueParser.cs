/*
 * Turns literal text into Constant values, each with a numeric Value and a ConstantType. TryParse
 * runs the private matchers in a fixed order and returns the first that succeeds, so an earlier
 * pattern takes text that a later one could also read. Each matcher owns one compiled regex field,
 * built once per instance, and no other state is shared between calls. The units differ by kind:
 * durations are in milliseconds, dates in days from baseDate, and date-and-time and time-of-day
 * values in seconds. A successful match can still throw, for example on a duration with no units,
 * an impossible calendar date or a number out of range.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Models;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ConstantValueParser
    {
        /// <summary>
        /// An optional type prefix such as INT# is followed by a 2#, 8# or 16# based number, or by
        /// a decimal run of digits, signs and underscores that must start the text or directly
        /// follow a '#'. Each value must end at the end of the text or at whitespace. Any other
        /// word followed by '#' is consumed without capturing a value, so TryParseIntegerConstant
        /// returns false for it. Example: "INT#-5" captures type INT and signed value "-5".
        /// </summary>
        private const string INTEGER_LITERAL_PATTERN = @"(?:(?<integer_type_name>SINT|INT|DINT|LINT|USINT|UINT|UDINT|ULINT)\#)?(?:2\#(?<binary_integer>[0-1_]+)(?:$|\s)|8\#(?<octal_integer>[0-7_]+)(?:$|\s)|16\#(?<hex_integer>[A-Fa-f0-9_]+)(?:$|\s)|(?:(?:\w+\#)|(?:(?:^|(?<=\#))(?<signed_integer>[+\-0-9_]+)(?:$|\s))))";
        /// <summary>
        /// The value needs digits on both sides of the dot, with an optional sign, exponent and
        /// underscores, and must end at the end of the text or at whitespace. Only the start is
        /// unanchored, so a real number inside longer text can match. The type name must touch the
        /// value directly, so in "REAL#1.5" the name group stays empty and only "1.5" is matched.
        /// </summary>
        private const string REAL_LITERAL_PATTERN = @"(?<real_type_name>REAL|LREAL)?(?<real_value>(?:(?:\+|\-)?(?:\d|_)+\.(?:\d|_)+(?:E|e)?(?:(?:\+|\-|\d|_)+)?))(?:$|\s)";
        /// <summary>
        /// Only the start is anchored, so text after the last unit is ignored. The units d, h, m, s
        /// and ms are each optional, appear in that order and may be preceded by '_'. The lookahead
        /// m(?!s) stops minutes from taking the 'm' of 'ms'. Because every unit is optional, a bare
        /// prefix such as "T#" also matches.
        /// </summary>
        private const string DURATION_LITERAL_PATTERN = @"^(?:t|T|TIME|time)\#(?<negative>-)?(?:(?<days>(?:\d+(?:\.\d+)?)|(?:\d+_\d+))d)?(?:_?(?<hours>(?:\d+(?:\.\d+)?)|(?:\d+_\d+))h)?(?:_?(?<minutes>(?:\d+(?:\.\d+)?)|(?:\d+_\d+))m(?!s))?(?:_?(?<seconds>(?:\d+(?:\.\d+)?)|(?:\d+_\d+))s)?(?:_?(?<miliseconds>(?:\d+(?:\.\d+)?))ms)?";
        /// <summary>
        /// Needs hour:minute:second after the prefix, where seconds may carry a fraction; only the
        /// start is anchored.
        /// </summary>
        private const string TIMEOFDAY_LITERAL_PATTERN = @"^(?:TIME_OF_DAY|time_of_day|TOD|tod)\#(?<day_hour>\d+):(?<day_minute>\d+):(?<day_seconds>\d+(?:\.\d+)?)";
        /// <summary>
        /// Anchored at both ends, so nothing may follow the day. "DT#" does not match because '#'
        /// must come directly after the prefix.
        /// </summary>
        private const string DATE_PATTERN = @"^(?:DATE|date|D|d)\#(?<year>\d+)-(?<month>\d+)-(?<day>\d+)$";
        /// <summary>
        /// A date, then '-', then hour:minute:second; only the start is anchored, so trailing text
        /// is ignored.
        /// </summary>
        private const string DATE_AND_TIME_PATTERN = @"^(?:DATE_AND_TIME|date_and_time|DT|dt)\#(?<year>\d+)-(?<month>\d+)-(?<day>\d+)-(?<day_hour>\d+):(?<day_minute>\d+):(?<day_seconds>\d+(?:\.\d+)?)";
        /// <summary>
        /// Anchored at both ends. Accepts 1 or 0, optionally with the BOOL# prefix, or TRUE/FALSE
        /// written all upper or all lower case. Mixed case such as "True" fails.
        /// </summary>
        private const string BOOLEAN_LITERAL_PATTERN = @"^(?:(?:(?:BOOL#)?(?<numerical_value>1|0))|(?<string_value>TRUE|FALSE|true|false))$";

        /// <summary>
        /// Equals 86,400,000, which still fits in an int.
        /// </summary>
        private const int MILISECONDS_IN_DAY = 24 * 60 * 60 * 1000;
        /// <summary>
        /// Equals 86,400. It turns the day count of a date-and-time literal into seconds.
        /// </summary>
        private const int SECONDS_IN_DAY = 24 * 60 * 60;

        private const int MILISECONDS_IN_HOUR = 60 * 60 * 1000;

        private const int MILISECONDS_IN_MINUTE = 60 * 1000;

        private const int MILISECONDS_IN_SECOND = 1000;

        /// <summary>
        /// Each regex is compiled when the parser is constructed and reused on every call.
        /// </summary>
        private readonly Regex _integerLiteralPattern = new Regex(INTEGER_LITERAL_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Regex _realLiteralPattern = new Regex(REAL_LITERAL_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Regex _durationLiteralPattern = new Regex(DURATION_LITERAL_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Regex _timeOfDayLiteralPattern = new Regex(TIMEOFDAY_LITERAL_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Regex _dateLiteralPattern = new Regex(DATE_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Regex _dateAndTimeLiteralPattern = new Regex(DATE_AND_TIME_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly Regex _booleanLiteralPattern = new Regex(BOOLEAN_LITERAL_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Boolean runs first, so a bare "1" or "0" becomes a BOOL constant rather than an integer.
        /// Real runs before integer, so decimal text reaches the real pattern first. If all
        /// matchers fail, value is default(Constant) and the result is false; exceptions thrown by
        /// a matcher propagate to the caller.
        /// </summary>
        public bool TryParse(string text, out Constant value)
        {
            return TryParseBooleanConstant(text, out value)
               || TryParseDurationConstant(text, out value)
               || TryParseDateTimeConstant(text, out value)
               || TryParseDateConstant(text, out value)
               || TryParseTimeOfDayConstant(text, out value)
               || TryParseRealConstant(text, out value)
               || TryParseIntegerConstant(text, out value);
        }

        private bool TryParseRealConstant(string text, out Constant constant)
        {
            var realConstantMatch = _realLiteralPattern.Match(text);

            if (realConstantMatch.Success)
            {
                var real_type_name = realConstantMatch.Groups["real_type_name"].Value;
                // Underscores are digit separators and are removed, and parsing uses the invariant
                // culture, so "1_000.5" gives 1000.5 under any current culture.
                var real_value = realConstantMatch.Groups["real_value"].Value.Replace("_", "");

                constant = new Constant()
                {
                    Type = ConstantType.NONE,
                    Value = double.Parse(real_value, NumberStyles.Float, CultureInfo.InvariantCulture)
                };

                return true;
            }

            constant = default(Constant);
            return false;
        }

        private bool TryParseIntegerConstant(string text, out Constant constant)
        {
            var integerConstantMatch = _integerLiteralPattern.Match(text);
            // The match is not checked for success. A failed match leaves every group
            // unsuccessful, so the checks below fall through to false. An empty type name maps to
            // INT.
            var integer_type_name = integerConstantMatch.Groups["integer_type_name"].Value;

            if (integerConstantMatch.Groups["signed_integer"].Success)
            {
                // Convert.ToInt32 accepts a leading sign, so "INT#-5" gives -5. It throws for a
                // value outside the int range or for a capture made only of signs, such as "-".
                var signed_integer = integerConstantMatch.Groups["signed_integer"].Value.Replace("_", "");

                constant = new Constant()
                {
                    Type = ParseIntegerTypeNameValue(integer_type_name),
                    Value = Convert.ToInt32(signed_integer)
                };

                return true;

            }
            else if (integerConstantMatch.Groups["binary_integer"].Success)
            {
                // Example: "2#1010_0001" becomes "10100001", which is 161.
                var binary_integer = integerConstantMatch.Groups["binary_integer"].Value.Replace("_", "");

                constant = new Constant()
                {
                    Type = ParseIntegerTypeNameValue(integer_type_name),
                    Value = Convert.ToInt32(binary_integer, 2)
                };

                return true;
            }
            else if (integerConstantMatch.Groups["octal_integer"].Success)
            {
                // Example: "8#1_7" becomes "17", which is 15.
                var octal_integer = integerConstantMatch.Groups["octal_integer"].Value.Replace("_", "");

                constant = new Constant()
                {
                    Type = ParseIntegerTypeNameValue(integer_type_name),
                    Value = Convert.ToInt32(octal_integer, 8)
                };

                return true;
            }
            else if (integerConstantMatch.Groups["hex_integer"].Success)
            {
                // Example: "16#FF_FF" becomes "FFFF", which is 65,535. With base 16,
                // Convert.ToInt32 reads eight-digit values as two's complement, so "FFFFFFFF"
                // gives -1.
                var hex_integer = integerConstantMatch.Groups["hex_integer"].Value.Replace("_", "");

                constant = new Constant()
                {
                    Type = ParseIntegerTypeNameValue(integer_type_name),
                    Value = Convert.ToInt32(hex_integer, 16)
                };

                return true;
            }

            constant = default(Constant);
            return false;
        }

        private bool TryParseDateConstant(string text, out Constant constant)
        {
            var dateMatch = _dateLiteralPattern.Match(text);

            if (dateMatch.Success)
            {
                // int.Parse throws OverflowException on a digit run too long for an int.
                int year = dateMatch.Groups["year"].Success ? int.Parse(dateMatch.Groups["year"].Value) : 0;
                int month = dateMatch.Groups["month"].Success ? int.Parse(dateMatch.Groups["month"].Value) : 0;
                int day = dateMatch.Groups["day"].Success ? int.Parse(dateMatch.Groups["day"].Value) : 0;

                // The DateTime constructor throws ArgumentOutOfRangeException for an impossible
                // date, such as month 13 or day 0.
                var date = new DateTime(year, month, day);
                var baseDate = new DateTime(1970, 1, 1);

                // A date one day after baseDate gives 1.0; an earlier date gives a negative count.
                var currentDays = (date - baseDate).TotalDays;

                constant = new Constant()
                {
                    Type = ConstantType.NONE,
                    Value = currentDays
                };

                return true;
            }

            constant = default(Constant);
            return false;
        }

        private bool TryParseDurationConstant(string text, out Constant durationConstant)
        {
            var durationMatch = _durationLiteralPattern.Match(text);

            if (durationMatch.Success)
            {
                // The sign comes only from a '-' placed directly after the '#'.
                bool negative = durationMatch.Groups["negative"].Success;

                bool days = durationMatch.Groups["days"].Success;
                bool hours = durationMatch.Groups["hours"].Success;
                bool minutes = durationMatch.Groups["minutes"].Success;
                bool seconds = durationMatch.Groups["seconds"].Success;
                bool miliseconds = durationMatch.Groups["miliseconds"].Success;

                // Underscores are removed, so "1_5h" reads as 15 hours. A fraction is also
                // allowed, so "1.5h" gives 5,400,000 ms.
                double daysValue = days ? double.Parse(durationMatch.Groups["days"].Value.Replace("_", ""), CultureInfo.InvariantCulture) : 0;
                double hoursValue = hours ? double.Parse(durationMatch.Groups["hours"].Value.Replace("_", ""), CultureInfo.InvariantCulture) : 0;
                double minutesValue = minutes ? double.Parse(durationMatch.Groups["minutes"].Value.Replace("_", ""), CultureInfo.InvariantCulture) : 0;
                double secondsValue = seconds ? double.Parse(durationMatch.Groups["seconds"].Value.Replace("_", ""), CultureInfo.InvariantCulture) : 0;
                // Milliseconds are parsed as captured, because that group allows no underscore.
                double milisecondsValue = miliseconds ? double.Parse(durationMatch.Groups["miliseconds"].Value, CultureInfo.InvariantCulture) : 0;

                // A prefix with no unit, such as "T#" or "T#5", still satisfies the regex. This
                // throws FormatException instead of returning false, which also stops TryParse
                // from trying the later matchers.
                if (!(days || hours || minutes || seconds || miliseconds))
                {
                    throw new FormatException("Nieprawidłowy format wartośći czasowej (" + text + ").");
                }

                // All units are summed in milliseconds: "T#1h_30m" gives 3,600,000 + 1,800,000 =
                // 5,400,000. Units are not range-checked, so "T#90m" gives the same value.
                var result = daysValue * MILISECONDS_IN_DAY + hoursValue * MILISECONDS_IN_HOUR + minutesValue * MILISECONDS_IN_MINUTE + secondsValue * MILISECONDS_IN_SECOND + milisecondsValue;

                durationConstant = new Constant()
                {
                    Type = ConstantType.TIME,
                    Value = result * (negative ? -1 : 1)
                };

                return true;
            }

            durationConstant = default(Constant);
            return false;
        }

        private bool TryParseDateTimeConstant(string text, out Constant dateTimeConstant)
        {
            var dateAndTimeMatch = _dateAndTimeLiteralPattern.Match(text);

            if (dateAndTimeMatch.Success)
            {
                int year = dateAndTimeMatch.Groups["year"].Success ? int.Parse(dateAndTimeMatch.Groups["year"].Value) : 0;
                int month = dateAndTimeMatch.Groups["month"].Success ? int.Parse(dateAndTimeMatch.Groups["month"].Value) : 0;
                int day = dateAndTimeMatch.Groups["day"].Success ? int.Parse(dateAndTimeMatch.Groups["day"].Value) : 0;

                // As with plain dates, an impossible calendar date throws here.
                var date = new DateTime(year, month, day);
                var baseDate = new DateTime(1970, 1, 1);

                var currentDays = (date - baseDate).TotalDays;

                double dayHour = dateAndTimeMatch.Groups["day_hour"].Success ? double.Parse(dateAndTimeMatch.Groups["day_hour"].Value, CultureInfo.InvariantCulture) : 0;
                double dayMinute = dateAndTimeMatch.Groups["day_minute"].Success ? double.Parse(dateAndTimeMatch.Groups["day_minute"].Value, CultureInfo.InvariantCulture) : 0;
                // Seconds may carry a fraction, which is parsed with the invariant culture.
                double daySeconds = dateAndTimeMatch.Groups["day_seconds"].Success ? double.Parse(dateAndTimeMatch.Groups["day_seconds"].Value, CultureInfo.InvariantCulture) : 0;

                // Converts whole and negative day counts to seconds, so one day gives 86,400.
                double dateInSeconds = currentDays * SECONDS_IN_DAY;
                // Builds the time in milliseconds and then divides by 1000, so 01:00:00 gives
                // 3,600 seconds.
                double timeOfDayInSeconds = (dayHour * MILISECONDS_IN_HOUR + dayMinute * MILISECONDS_IN_MINUTE + daySeconds * MILISECONDS_IN_SECOND) / MILISECONDS_IN_SECOND;

                // Example: a date one day after baseDate at 01:00:00 gives 86,400 + 3,600 =
                // 90,000. The constant is typed TIME, the same type that durations use.
                double result = dateInSeconds + timeOfDayInSeconds;

                dateTimeConstant = new Constant()
                {
                    Type = ConstantType.TIME,
                    Value = result
                };

                return true;
            }

            dateTimeConstant = default(Constant);
            return false;
        }

        private bool TryParseBooleanConstant(string text, out Constant constant)
        {
            var booleanMatch = _booleanLiteralPattern.Match(text);

            // The match is not checked directly. Unmatched text leaves both groups unsuccessful
            // and falls through to false.
            if (booleanMatch.Groups["numerical_value"].Success)
            {
                var numerical_value = booleanMatch.Groups["numerical_value"].Value;

                constant = new Constant()
                {
                    Type = ConstantType.BOOL,
                    Value = int.Parse(numerical_value)
                };

                return true;

            }
            else if (booleanMatch.Groups["string_value"].Success)
            {
                var string_value = booleanMatch.Groups["string_value"].Value;

                constant = new Constant()
                {
                    Type = ConstantType.BOOL,
                    Value = String.Equals(string_value, "TRUE", StringComparison.OrdinalIgnoreCase) ? 1 : 0
                };

                return true;
            }

            constant = default(Constant);
            return false;
        }

        private bool TryParseTimeOfDayConstant(string text, out Constant constant)
        {
            var timeOfDayMatch = _timeOfDayLiteralPattern.Match(text);

            if (timeOfDayMatch.Success)
            {
                double dayHour = timeOfDayMatch.Groups["day_hour"].Success ? double.Parse(timeOfDayMatch.Groups["day_hour"].Value, CultureInfo.InvariantCulture) : 0;
                double dayMinute = timeOfDayMatch.Groups["day_minute"].Success ? double.Parse(timeOfDayMatch.Groups["day_minute"].Value, CultureInfo.InvariantCulture) : 0;
                double daySeconds = timeOfDayMatch.Groups["day_seconds"].Success ? double.Parse(timeOfDayMatch.Groups["day_seconds"].Value, CultureInfo.InvariantCulture) : 0;

                // Converts through milliseconds back to seconds: "TOD#12:30:15.5" gives
                // (43,200,000 + 1,800,000 + 15,500) / 1000 = 45,015.5. Fields are not
                // range-checked, so hour 25 is accepted.
                var time = (dayHour * MILISECONDS_IN_HOUR + dayMinute * MILISECONDS_IN_MINUTE + daySeconds * MILISECONDS_IN_SECOND) / 1000;

                constant = new Constant()
                {
                    Type = ConstantType.NONE,
                    Value = time
                };
                return true;
            }

            constant = default(Constant);
            return false;
        }
        /// <summary>
        /// Maps a captured integer prefix to a ConstantType. LINT, ULINT, an empty name (no prefix)
        /// and any unlisted string all yield INT.
        /// </summary>
        private ConstantType ParseIntegerTypeNameValue(string type_name)
        {
            switch (type_name)
            {
                case "SINT":
                    return ConstantType.SINT;
                case "INT":
                    return ConstantType.INT;
                case "DINT":
                    return ConstantType.DINT;
                case "LINT":
                    return ConstantType.INT;
                case "USINT":
                    return ConstantType.USINT;
                case "UINT":
                    return ConstantType.UINT;
                case "UDINT":
                    return ConstantType.UDINT;
                case "ULINT":
                    return ConstantType.INT;
                default:
                    return ConstantType.INT;
            }
        }
    }
}
