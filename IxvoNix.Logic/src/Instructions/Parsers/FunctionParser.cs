/*
 * Finds every FUNCTION ... END_FUNCTION block in the source and builds an ILFunction for each one.
 * Comments are stripped first. The body of each block is then read in two passes: variable
 * declarations go through VariableBlockParser, and the body with those declarations removed goes
 * through InstructionParser. Labels are then taken from the parsed instructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class FunctionParser : Parser<ILFunction[]>
    {
        #region Private Variables

        /// <summary>
        /// The function name is optional, and an empty string is captured when it is absent. The
        /// return type must be followed by whitespace or '('. The content is lazy, so each match
        /// ends at the first END_FUNCTION after it.
        /// </summary>
        private const string FUNCTION_PATTERN =
            @"(?:FUNCTION\s*(?<function_name>\w+)?\s*\:\s*(?<return_type>BOOL|BYTE|WORD|DWORD|LWORD|DATE|TIME_OF_DAY|TOD|DATE_AND_TIME|DT|REAL|LREAL|USINT|UINT|UDINT|ULINT|SINT|INT|DINT|LINT)(\s|\n|\r|\()(?<content>(?:.|\n|\r)*?)END_FUNCTION)";

        /// <summary>
        /// Longer keywords are listed before plain VAR so that VAR_INPUT is captured whole. The
        /// body is greedy, so one match runs from the first keyword to the last END_VAR and
        /// swallows any code between several blocks.
        /// </summary>
        private const string VARIABLE_BLOCK_PATTERN =
            @"(?<blockType>VAR_INPUT|VAR_IN_OUT|VAR_EXTERNAL|VAR_TEMP|VAR_ACCESS|VAR_GLOBAL|VAR_CONFIG|VAR)(?<variables_list>(.|\n|\r)*)END_VAR";

        /// <summary>
        /// This pattern is lazy and uses Singleline, so a comment may span lines and ends at the
        /// first "*)".
        /// </summary>
        private const string COMMENT_BLOCK_PATTERN = @"(\(\*.*?\*\))";

        private readonly Regex _functionPatternRegex = new Regex(FUNCTION_PATTERN,
            RegexOptions.Multiline | RegexOptions.Compiled);

        private readonly Regex _variablePatternRegex = new Regex(VARIABLE_BLOCK_PATTERN,
            RegexOptions.Multiline | RegexOptions.Compiled);

        private readonly Regex _commentBlockRegex = new Regex(COMMENT_BLOCK_PATTERN,
            RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.Compiled);

        private readonly InstructionParser _instructionParser = new InstructionParser();

        private readonly VariableBlockParser _variableParser = new VariableBlockParser();

        #endregion

        #region Constructors

        #endregion

        #region Methods

        protected override ILFunction[] InternalParse(string text, bool throwsException)
        {
            var functions = new List<ILFunction>(16);
            // Comments are removed first so that FUNCTION, END_VAR or instruction text inside a
            // comment is not matched.
            var withoutCommentsText = _commentBlockRegex.Replace(text, string.Empty);
            var functionMatches = _functionPatternRegex.Matches(withoutCommentsText);

            if (functionMatches.Count == 0)
            {
                // When no function is found, the result is null unless the caller asked for an
                // exception.
                if (throwsException) throw new FormatException("Nie rozpoznano kodu jako funkcji.");
                return null;
            }

            foreach (Match fMatch in functionMatches)
            {
                var generatedFunctionName = fMatch.Groups["function_name"].Value;
                var returnType = fMatch.Groups["return_type"].Value;


                var function = new ILFunction {Name = generatedFunctionName};

                var matchedContent = fMatch.Groups["content"].Value;

                // This removes everything from the first VAR keyword to the last END_VAR, leaving
                // only instruction text for InstructionParser.
                var textWithoutVariables =
                    System.Text.RegularExpressions.Regex.Replace(matchedContent, VARIABLE_BLOCK_PATTERN, "");

                // Variables are parsed from the full content and flattened across all declaration
                // blocks into a single array.
                function.Variables = _variableParser.Parse(matchedContent)
                    .SelectMany(x => x.Variables)
                    .ToArray();

                function.Instructions = _instructionParser.Parse(textWithoutVariables).Objects.ToArray();

                // The Select index counts only labelled instructions. For example, [A, L1: B, C,
                // L2: D] yields L1→0 and L2→1, which are not positions in Instructions.
                function.Labels = function.Instructions.Where(x => !String.IsNullOrWhiteSpace(x.Label))
                    .Select((x, i) => new Label(x.Label, i)).ToArray();
                functions.Add(function);
            }

            return functions.ToArray();
        }

        #endregion
    }
}
