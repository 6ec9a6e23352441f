/*
 * Reads a flip-flop reference such as "RS7.R1" into a ParameterTuple of type code, flip-flop
 * number and property index, here 23, 7 and 4. The regex match supplies the three groups, and each
 * private mapper converts one of them. A failed match returns null or throws, depending on
 * throwException. A group that can't be mapped always throws FormatException, which TryParse turns
 * into false.
 */
using System;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.Data;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class FlipFlopParser : Parser<ParameterTuple>
    {
        private const int SR_TYPE_VALUE = 22;
        private const int RS_TYPE_VALUE = 23;
        /// <summary>
        /// Property indexes; a reference with no property gets Index 0, identical to Q.
        /// </summary>
        private const int Q_PROPERTY_INDEX = 0;
        private const int S1_PROPERTY_INDEX = 1;
        private const int R_PROPERTY_INDEX = 2;
        private const int S_PROPERTY_INDEX = 3;
        private const int R1_PROPERTY_INDEX = 4;
        /// <summary>
        /// The two-character property limit admits "S1" and "R1". IgnoreCase lets "sr2.q" match as
        /// well, and the mappers compare case-insensitively to agree with it. SR and RS share no
        /// prefix, so the order of the alternation has no effect.
        /// </summary>
        public const string FLIP_FLOP_PATTERN = @"^(?<Type>SR|RS)(?<Number>\d*)(?:$|(?:\.(?<Property>\w{1,2})$))";

        private readonly Regex _flipFlopRegex = new Regex(FLIP_FLOP_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        protected override ParameterTuple InternalParse(string text, bool throwException)
        {
            Match match = _flipFlopRegex.Match(text);

            if (!match.Success)
            {
                if (throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać kodu " + text + " jako parametru operacji przerzutnika.");
                }
                return null;
            }

            bool hasProperty = match.Groups["Property"].Success;
            return new ParameterTuple
            {
                Type = GetCounterTypeFromMatch(match.Groups["Type"].Value),
                Argument = GetFlipFlopNumberFromMatch(match.Groups["Number"].Value),
                Index = hasProperty ? GetFlipFlopPropertyIndexFromMatchOrDefault(match.Groups["Property"].Value) : 0
            };
        }

        private int GetFlipFlopPropertyIndexFromMatchOrDefault(string value)
        {
            if (string.Equals("Q", value, StringComparison.OrdinalIgnoreCase))
            {
                return Q_PROPERTY_INDEX;
            }

            if (string.Equals("S1", value, StringComparison.OrdinalIgnoreCase))
            {
                return S1_PROPERTY_INDEX;
            }

            if (string.Equals("R", value, StringComparison.OrdinalIgnoreCase))
            {
                return R_PROPERTY_INDEX;
            }

            if (string.Equals("S", value, StringComparison.OrdinalIgnoreCase))
            {
                return S_PROPERTY_INDEX;
            }

            if (string.Equals("R1", value, StringComparison.OrdinalIgnoreCase))
            {
                return R1_PROPERTY_INDEX;
            }

            // Names of one or two characters that the pattern accepts but this list lacks, e.g.
            // "QX", end here.
            throw new FormatException(@"Nie udało się rozpoznać " + value + " wyjścia przerzutnika.");
        }

        /// <summary>
        /// An empty number, as in "SR.Q", or one beyond int range fails int.TryParse and throws
        /// even in TryParse mode.
        /// </summary>
        private int GetFlipFlopNumberFromMatch(string value)
        {
            if (int.TryParse(value, out int number))
            {
                return number;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako numeru przerzutnika.");
        }

        /// <summary>
        /// Maps SR to 22 and RS to 23, comparing case-insensitively.
        /// </summary>
        private int GetCounterTypeFromMatch(string value)
        {
            if (string.Equals("SR", value, StringComparison.OrdinalIgnoreCase))
            {
                return SR_TYPE_VALUE;
            }

            if (string.Equals("RS", value, StringComparison.OrdinalIgnoreCase))
            {
                return RS_TYPE_VALUE;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako typu przerzutnika.");
        }
    }
}
