/*
 * Converts a timer reference such as "TON5.PT" into a ParameterTuple of type code, timer number
 * and property index, here 42, 5 and 2. The match yields three groups, and each private mapper
 * converts one of them. A failed match returns null or throws, depending on throwException. An
 * empty or oversized number or an unknown property always throws FormatException, which TryParse
 * turns into false.
 */
using IxvoNix.Logic.Instructions.Models.Data;
using System;
using System.Text.RegularExpressions;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class TimerParametersParser : Parser<ParameterTuple>
    {
        private const int TP_TYPE_VALUE = 41;
        private const int TON_TYPE_VALUE = 42;
        private const int TOF_TYPE_VALUE = 43;
        /// <summary>
        /// Property indexes; without a suffix Index is 0, the same as ET, so "TP1" and "TP1.ET"
        /// produce equal tuples.
        /// </summary>
        private const int ET_PROPERTY_INDEX = 0;
        private const int Q_PROPERTY_INDEX = 1;
        private const int PT_PROPERTY_INDEX = 2;
        private const int IN_PROPERTY_INDEX = 3;
        /// <summary>
        /// Anchored at both ends. In "TON5", TP fails on its second letter and TON matches. The
        /// two-character property limit covers ET, Q, PT and IN, and other names such as "XX" pass
        /// the pattern but fail in GetTimerPropertyIndexFromMatchOrDefault.
        /// </summary>
        public const string TIMERS_PATTERN = @"^(?<Type>TP|TON|TOF)(?<Number>\d*)(?:$|(?:\.(?<Property>\w{1,2})$))";

        private readonly Regex _timersRegex = new Regex(TIMERS_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        protected override ParameterTuple InternalParse(string text, bool throwException)
        {
            Match match = _timersRegex.Match(text);

            if (!match.Success)
            {
                if (throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać kodu " + text + " jako parametru operacji licznika.");
                }
                return null;
            }

            bool hasProperty = match.Groups["Property"].Success;
            return new ParameterTuple
            {
                Type = GetCounterTypeFromMatch(match.Groups["Type"].Value),
                Argument = GetCounterNumberFromMatch(match.Groups["Number"].Value),
                Index = hasProperty ? GetTimerPropertyIndexFromMatchOrDefault(match.Groups["Property"].Value) : 0
            };
        }

        private int GetTimerPropertyIndexFromMatchOrDefault(string value)
        {
            if (string.Equals("ET", value, StringComparison.OrdinalIgnoreCase))
            {
                return ET_PROPERTY_INDEX;
            }

            if (string.Equals("Q", value, StringComparison.OrdinalIgnoreCase))
            {
                return Q_PROPERTY_INDEX;
            }

            if (string.Equals("PT", value, StringComparison.OrdinalIgnoreCase))
            {
                return PT_PROPERTY_INDEX;
            }

            if (string.Equals("IN", value, StringComparison.OrdinalIgnoreCase))
            {
                return IN_PROPERTY_INDEX;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako typu timera.");
        }

        /// <summary>
        /// Digits are optional in the pattern, so "TOF.Q" reaches this point with an empty string
        /// and throws.
        /// </summary>
        private int GetCounterNumberFromMatch(string value)
        {
            if (int.TryParse(value, out int number))
            {
                return number;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako numeru timera.");
        }

        /// <summary>
        /// Maps TP, TON and TOF to 41, 42 and 43 with a case-insensitive comparison, which matches
        /// the regex's IgnoreCase.
        /// </summary>
        private int GetCounterTypeFromMatch(string value)
        {
            if (string.Equals("TP", value, StringComparison.OrdinalIgnoreCase))
            {
                return TP_TYPE_VALUE;
            }

            if (string.Equals("TON", value, StringComparison.OrdinalIgnoreCase))
            {
                return TON_TYPE_VALUE;
            }

            if (string.Equals("TOF", value, StringComparison.OrdinalIgnoreCase))
            {
                return TOF_TYPE_VALUE;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako typu timera.");
        }
    }
}
