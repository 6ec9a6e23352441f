/*
 * Parses an edge-detection reference such as "F_TRIG12.CLK" into a ParameterTuple. The regex match
 * picks out the type, the number and an optional property, and three private mappers convert each
 * one to an integer (here 25, 12 and 1). A text that doesn't match yields null or a
 * FormatException, depending on throwException. Groups that can't be mapped always throw, which
 * TryParse reports as false.
 */
using System;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.Data;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class EdgeDetectionParser : Parser<ParameterTuple>
    {
        private const int R_TRIG_TYPE_VALUE = 24;
        private const int F_TRIG_TYPE_VALUE = 25;
        /// <summary>
        /// Without a property suffix Index is 0, the same as Q, so "R_TRIG4" and "R_TRIG4.Q" give
        /// equal tuples.
        /// </summary>
        private const int Q_PROPERTY_INDEX = 0;
        private const int CLK_PROPERTY_INDEX = 1;
        /// <summary>
        /// The property group allows up to three word characters so that "CLK" fits; other two- or
        /// three-letter names also match the pattern but fail in
        /// GetEdgeTriggerPropertyIndexFromMatchOrDefault.
        /// </summary>
        public const string EDGE_TRIGGER_PATTERN = @"^(?<Type>R_TRIG|F_TRIG)(?<Number>\d*)(?:$|(?:\.(?<Property>\w{1,3})$))";

        /// <summary>
        /// IgnoreCase lets "r_trig" match; the mappers compare with OrdinalIgnoreCase so they
        /// accept the same spellings.
        /// </summary>
        private readonly Regex _flipFlopRegex = new Regex(EDGE_TRIGGER_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        protected override ParameterTuple InternalParse(string text, bool throwException)
        {
            Match match = _flipFlopRegex.Match(text);

            if (!match.Success)
            {
                if (throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać kodu " + text + " jako parametru operacji wykrycia zbocza.");
                }
                return null;
            }

            bool hasProperty = match.Groups["Property"].Success;
            return new ParameterTuple
            {
                Type = GetEdgeTriggerTypeFromMatch(match.Groups["Type"].Value),
                Argument = GetEdgeTriggerNumberFromMatch(match.Groups["Number"].Value),
                Index = hasProperty ? GetEdgeTriggerPropertyIndexFromMatchOrDefault(match.Groups["Property"].Value) : 0
            };
        }

        private int GetEdgeTriggerPropertyIndexFromMatchOrDefault(string value)
        {
            if (string.Equals("Q", value, StringComparison.OrdinalIgnoreCase))
            {
                return Q_PROPERTY_INDEX;
            }

            if (string.Equals("CLK", value, StringComparison.OrdinalIgnoreCase))
            {
                return CLK_PROPERTY_INDEX;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " wyjścia funkcji wykrycia zbocza.");
        }

        /// <summary>
        /// An empty number group, as in "R_TRIG.Q", fails int.TryParse and throws regardless of
        /// throwException.
        /// </summary>
        private int GetEdgeTriggerNumberFromMatch(string value)
        {
            if (int.TryParse(value, out int number))
            {
                return number;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako numeru funkcji wykrycia zbocza.");
        }

        private int GetEdgeTriggerTypeFromMatch(string value)
        {
            if (string.Equals("R_TRIG", value, StringComparison.OrdinalIgnoreCase))
            {
                return R_TRIG_TYPE_VALUE;
            }

            if (string.Equals("F_TRIG", value, StringComparison.OrdinalIgnoreCase))
            {
                return F_TRIG_TYPE_VALUE;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako typu funkcji wykrycia zbocza.");
        }
    }
}
