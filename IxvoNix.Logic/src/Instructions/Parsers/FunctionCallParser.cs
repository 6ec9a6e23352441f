/*
 * Turns one call written as a name followed by parenthesised content into an ILFunctionCall. A
 * regex separates the name from the text inside the parentheses, and a ParametersParser turns that
 * inner text into the parameters of the call. If the regex finds no match, the method throws a
 * FormatException.
 */
using System;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.InstructionList;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class FunctionCallParser : Parser<ILFunctionCall>
    {
        #region Private Variables

        /// <summary>
        /// The name is lazy \w*? and may be empty. The content is one greedy run of characters
        /// other than '*', so it reaches the last ')' that run can get to. For example, "F(a, (b))"
        /// gives the name "F" and the content "a, (b)".
        /// </summary>
        private const string FUNCTION_CALL_PATTERN =
            @"(?<function_name>\w*?)\s*\((?<content>(?:\n|\r|[^*]+))\)";

        private readonly Regex _patternRegex = new Regex(FUNCTION_CALL_PATTERN,
            RegexOptions.Multiline | RegexOptions.Compiled);

        private readonly ParametersParser _parametersParser = new ParametersParser();

        #endregion

        #region Constructors

        #endregion

        #region Methods

        protected override ILFunctionCall InternalParse(string text, bool throwsException)
        {
            var match = _patternRegex.Match(text);
            if (match.Success)
            {
                var generatedFunctionName = match.Groups["function_name"].Value;
                var generatedContent = match.Groups["content"].Value;

                // The raw inner text is handed on unchanged. Splitting it into individual
                // parameters is left to ParametersParser.
                var foundParams = _parametersParser.Parse(generatedContent);

                return new ILFunctionCall(generatedFunctionName, foundParams);
            }

            throw new FormatException("Nie udało się wczytać kodu " + text + " jako wywołania funkcji");
        }

        #endregion
    }
}
