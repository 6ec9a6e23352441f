/*
 * Turns a counter reference such as "CTU3.QD" into a ParameterTuple holding a type code, a counter
 * number and a property index. InternalParse matches the whole text against COUNTERS_PATTERN, then
 * hands each captured group to one of three private mappers. A failed match returns null or
 * throws, depending on throwException. The mappers always throw FormatException on values they
 * can't map, and the base TryParse turns that into false. Worked example: "ctu3.qd" gives Type 29,
 * Argument 3, Index 2.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;
using System;
using System.Text.RegularExpressions;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class CounterParametersParser : Parser<ParameterTuple>
    {
        /// <summary>
        /// Type codes stored in ParameterTuple.Type; the "C" prefix has no code of its own and maps
        /// to CTUD_TYPE_VALUE.
        /// </summary>
        public const int CTU_TYPE_VALUE = 29;
        public const int CTD_TYPE_VALUE = 34;
        public const int CTUD_TYPE_VALUE = 39;
        /// <summary>
        /// Property indexes stored in ParameterTuple.Index. CV shares the value 0 with a reference
        /// that has no property at all, so "CTU3" and "CTU3.CV" parse to the same tuple.
        /// </summary>
        public const int CV_PROPERTY_INDEX = 0;
        public const int QU_PROPERTY_INDEX = 1;
        public const int QD_PROPERTY_INDEX = 2;
        public const int PV_PROPERTY_INDEX = 3;
        public const int R_PROPERTY_INDEX = 4;
        public const int S_PROPERTY_INDEX = 5;
        public const int CU_PROPERTY_INDEX = 6;
        public const int CD_PROPERTY_INDEX = 7;
        /// <summary>
        /// Anchored at both ends, so the whole text must be a counter reference. Backtracking
        /// settles the overlapping prefixes: for "CTUD5", CTD fails on the third letter and CTUD
        /// then matches. Number may be empty, and Property is any one or two word characters, so
        /// names like "XY" pass the pattern and are rejected later by the mapper.
        /// </summary>
        public const string COUNTERS_PATTERN = @"^(?<Type>CTD|CTUD|CTU|C)(?<Number>\d*)(?:$|(?:\.(?<Property>\w{1,2})$))";

        private readonly Regex _countersRegex = new Regex(COUNTERS_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

        protected override ParameterTuple InternalParse(string text, bool throwException)
        {
            Match match = _countersRegex.Match(text);

            if (!match.Success)
            {
                if (throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać kodu " + text + " jako parametru operacji licznika.");
                }
                return null;
            }

            bool hasProperty = match.Groups["Property"].Success;
            // Argument goes through int.TryParse, so a reference without digits, e.g. "CTU.CV", or
            // a number too large for int throws FormatException even when throwException is false.
            return new ParameterTuple
            {
                Type = GetCounterTypeFromMatch(match.Groups["Type"].Value),
                Argument = GetCounterNumberFromMatch(match.Groups["Number"].Value),
                Index = hasProperty ? GetCounterPropertyIndexFromMatchOrDefault(match.Groups["Property"].Value) : 0
            };
        }

        private int GetCounterPropertyIndexFromMatchOrDefault(string value)
        {
            if (string.Equals("CV", value, StringComparison.OrdinalIgnoreCase))
            {
                return CV_PROPERTY_INDEX;
            }

            if (string.Equals("QU", value, StringComparison.OrdinalIgnoreCase))
            {
                return QU_PROPERTY_INDEX;
            }

            if (string.Equals("QD", value, StringComparison.OrdinalIgnoreCase))
            {
                return QD_PROPERTY_INDEX;
            }

            if (string.Equals("PV", value, StringComparison.OrdinalIgnoreCase))
            {
                return PV_PROPERTY_INDEX;
            }

            if (string.Equals("R", value, StringComparison.OrdinalIgnoreCase))
            {
                return R_PROPERTY_INDEX;
            }

            if (string.Equals("S", value, StringComparison.OrdinalIgnoreCase))
            {
                return S_PROPERTY_INDEX;
            }

            if (string.Equals("CU", value, StringComparison.OrdinalIgnoreCase))
            {
                return CU_PROPERTY_INDEX;
            }

            if (string.Equals("CD", value, StringComparison.OrdinalIgnoreCase))
            {
                return CD_PROPERTY_INDEX;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako typu licznika.");
        }

        private int GetCounterNumberFromMatch(string value)
        {
            if (int.TryParse(value, out int number))
            {
                return number;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako numeru licznika.");
        }

        private int GetCounterTypeFromMatch(string value)
        {
            if (string.Equals("CTUD", value, StringComparison.OrdinalIgnoreCase) ||
                string.Equals("C", value, StringComparison.OrdinalIgnoreCase))
            {
                return CTUD_TYPE_VALUE;
            }

            if (string.Equals("CTU", value, StringComparison.OrdinalIgnoreCase))
            {
                return CTU_TYPE_VALUE;
            }

            if (string.Equals("CTD", value, StringComparison.OrdinalIgnoreCase))
            {
                return CTD_TYPE_VALUE;
            }

            throw new FormatException(@"Nie udało się rozpoznać " + value + " jako typu licznika.");
        }
    }
}
