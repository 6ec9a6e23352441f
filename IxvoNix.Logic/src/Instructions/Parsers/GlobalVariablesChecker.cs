/*
 * Returns the raw text of the first VAR_GLOBAL ... END_VAR block, keywords included. The match is
 * lazy, so it stops at the first END_VAR. An empty string is returned when no such block exists.
 */
using System.Text.RegularExpressions;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class GlobalVariablesChecker
    {
        private const string VARIABLE_BLOCK_PATTERN = @"(?<blockType>VAR_GLOBAL)(?<variables_list>(.|\n|\r)*?)END_VAR";

        private readonly Regex _blockPattern = new Regex(VARIABLE_BLOCK_PATTERN,
            RegexOptions.Multiline | RegexOptions.Compiled);

        public string Match(string text)
        {
            var matchResult = _blockPattern.Match(text);

            if (!matchResult.Success) return string.Empty;

            return matchResult.Value;
        }
    }
}
