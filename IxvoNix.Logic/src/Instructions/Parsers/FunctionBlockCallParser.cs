/*
 * Parses a call line such as "CAL T1 (IN:=x)" into an ILFunctionCall. It holds the block name "T1"
 * and the parameters that ParametersParser reads from the text in parentheses. Without parentheses
 * the call gets an empty parameter array.
 */
using System;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Base;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class FunctionBlockCallParser : Parser<ILFunctionCall>
    {
        /// <summary>
        /// Not anchored, and the call operator is matched but not stored. The name group is a
        /// greedy \S+, so parameters are captured only when whitespace separates them from the
        /// name: in "CAL T1(IN:=x)" the name becomes "T1(IN:=x)". Singleline lets the content span
        /// several lines up to the first ")".
        /// </summary>
        private const string CALL_OPERATION_PATTERN = @"(?<il_call_operator>CAL|CALC|CALCN)\s+(?<fb_name>\S+)\s*(?:\((?<content>.*?)\))?";

        private readonly Regex _patternRegex = new Regex(CALL_OPERATION_PATTERN, RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly ParametersParser _parametersParser = new ParametersParser();
        
        protected override ILFunctionCall InternalParse(string text, bool throwException)
        {
            Match match = _patternRegex.Match(text);

            if (!match.Success)
            {
                if(throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać wyrażenia " + text + " jako Instruction List Function Block Call");
                }
                return null;
            }

            ILParam[] parameters = Array.Empty<ILParam>();

            if (match.Groups["content"].Success && !_parametersParser.TryParse(match.Groups["content"].Value, out parameters))
            {
                if (throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać wyrażenia " + match.Groups["content"].Value + " jako listy parametrów Function Block Call");
                }
                return null;
            }

            return new ILFunctionCall(match.Groups["fb_name"].Value, parameters);
        }
    }
}
