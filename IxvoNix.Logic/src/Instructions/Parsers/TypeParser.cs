/*
 * Holds compiled patterns for TYPE ... END_TYPE text: a block capture, a "names : type" definition
 * pattern and a name splitter like the one in VariableBlockParser.
 */
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class TypeParser
    {
        /// <summary>
        /// The greedy body runs from the first TYPE to the last END_TYPE, so several blocks in one
        /// text match as a single block.
        /// </summary>
        private const string VARIABLE_BLOCK_PATTERN = @"(?:TYPE(?<variables_list>(.|\n|\r)*)END_TYPE)";
        private const string VARIABLES_LIST_PATTERN = @"(?<variable_def>(?<variable_names>(.*?))\s*?:\s*?(?<variable_type>\w+))";
        private const string VARIABLE_NAMES_PATTERN = @"(?:(?<name>\w+?)(?:\s|,|$))";
        
        private readonly Regex _blockPattern = new Regex(VARIABLE_BLOCK_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly Regex _variablesListPattern = new Regex(VARIABLES_LIST_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly Regex _namesPattern = new Regex(VARIABLE_NAMES_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);

    }
}
