/*
 * Turns declaration text into an array of ILVariableBlock. InternalParse removes (* *) comments,
 * then finds each VAR ... END_VAR section. ParseVariableBlock maps the section's keyword to a
 * VariableType, rejects every kind except Global and Input, and matches each "names [AT address] :
 * type [:= value];" declaration. The declarations are expanded lazily into one Variable per name.
 * Any initial value or address is parsed by ParametersParser and tagged with the declared type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class VariableBlockParser : Parser<ILVariableBlock[]>
    {
        #region Constants

        /// <summary>
        /// VAR is the last alternative so that VAR_INPUT and the other longer keywords win; if it
        /// came first it would match the prefix of VAR_INPUT. The lazy body stops at the first
        /// END_VAR, so each block ends at its own terminator.
        /// </summary>
        private const string VARIABLE_BLOCK_PATTERN = @"(?<blockType>VAR_INPUT|VAR_OUTPUT|VAR_IN_OUT|VAR_EXTERNAL|VAR_TEMP|VAR_ACCESS|VAR_GLOBAL|VAR_CONFIG|VAR)(?<variables_list>(.|\n|\r)*?)END_VAR";
        /// <summary>
        /// Matches one declaration ending in a semicolon. For "Speed : INT := 5;", variable_names
        /// is Speed, variable_type is INT and value is 5, because \S+ first takes "5;" and then
        /// backtracks so the semicolon can match. For "Lamp AT %QX0.1 : BOOL;", relative_address is
        /// %QX0.1 and value is absent.
        /// </summary>
        private const string VARIABLES_LIST_PATTERN = @"(?:(?<variable_names>\w*?)\s*(?:AT\s*(?<relative_address>\%\S+))?)\s*?:\s*?(?<variable_type>\w+)\s*(?:\:\=\s*(?<value>\S+))?\s*;";
        // All names in one variable block
        private const string VARIABLE_NAMES_PATTERN = @"(?:(?<name>\w+?)(?:\s|,|$))";
        /// <summary>
        /// Lazy, so each comment ends at its first closing marker; Singleline lets the dot cross
        /// line breaks, so comments spanning several lines are removed whole.
        /// </summary>
        private const string COMMENT_BLOCK_PATTERN = @"(\(\*.*?\*\))";

        #endregion

        private readonly Regex _blockPattern = new Regex(VARIABLE_BLOCK_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly Regex _variablesListPattern = new Regex(VARIABLES_LIST_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly Regex _namesPattern = new Regex(VARIABLE_NAMES_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly Regex _commentBlockRegex = new Regex(COMMENT_BLOCK_PATTERN, RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.Compiled);

        /// <summary>
        /// Every keyword the block pattern can capture has a key here, so the indexer in
        /// ParseVariableBlock never misses.
        /// </summary>
        readonly Dictionary<string, VariableType> blockTypeDictionary = new Dictionary<string, VariableType>()
        {
            { "VAR", VariableType.Default },
            { "VAR_INPUT", VariableType.Input },
            { "VAR_OUTPUT", VariableType.Input },
            { "VAR_IN_OUT", VariableType.InputOutput },
            { "VAR_EXTERNAL", VariableType.External },
            { "VAR_TEMP", VariableType.Temporary },
            { "VAR_ACCESS", VariableType.Access },
            { "VAR_GLOBAL", VariableType.Global },
            { "VAR_CONFIG", VariableType.Config },
        };

        private readonly ParametersParser _parametersParser = new ParametersParser();

        protected override ILVariableBlock[] InternalParse(string text, bool throwException)
        {
            // Comments are removed before blocks are matched, so a commented-out END_VAR or
            // declaration cannot close or enter a block.
            var block = _commentBlockRegex.Replace(text, string.Empty);
            var matches = _blockPattern.Matches(block);
            var result = new List<ILVariableBlock>(matches.Count);

            // Each block keeps its position in the result. A rejected block with throwException
            // false is stored as a null entry.
            foreach (var variablesBlockMatch in matches.Cast<Match>())
            {
                ILVariableBlock variableBlock = ParseVariableBlock(variablesBlockMatch, throwException);
                result.Add(variableBlock);
            }

            return result.ToArray();
        }

        private ILVariableBlock ParseVariableBlock(Match variablesBlockMatch, bool throwException)
        {
            var blockType = this.blockTypeDictionary[variablesBlockMatch.Groups["blockType"].Value];
            // Every other kind, plain VAR included, is rejected.
            if (blockType != VariableType.Global && blockType != VariableType.Input)
            {
                if (throwException)
                {
                    throw new NotImplementedException("Blok zmiennych tego typu nie jest obsługiwany");
                }

                return null;
            }

            var variablesList = variablesBlockMatch.Groups["variables_list"].Value;
            MatchCollection variablesListMatches = _variablesListPattern.Matches(variablesList);
            // A body with no well-formed declaration, including an empty one, throws
            // FormatException or yields an empty block, depending on throwException.
            if (variablesListMatches.Count > 0)
            {
                // ToArray runs the lazy parsing here, so the FormatException for a declaration
                // with both a value and an address is raised at this point even when
                // throwException is false.
                return new ILVariableBlock(ParseVariablesFromBlock(blockType, variablesListMatches).ToArray());
            }

            if (throwException)
            {
                throw new FormatException("Nieprawidłowy format bloku zmiennych.");
            }

            return new ILVariableBlock(Enumerable.Empty<Variable>());
        }

        /// <summary>
        /// Each declaration match yields one Variable per listed name. All of them share the single
        /// ILParam parsed for that declaration, whose DataType is set from the declared type.
        /// </summary>
        private IEnumerable<Variable> ParseVariablesFromBlock(VariableType blockType, MatchCollection variablesListMatches)
        {
            foreach (Match match in variablesListMatches)
            {
                // Read values from regex
                string variableNames = match.Groups["variable_names"].Value;
                string type = match.Groups["variable_type"].Value;
                ConstantType constantType = ConstantType.BOOL;
                // Converts the type text, for example INT, into ConstantType by member name; the
                // result goes into the value's DataType below.
                Enum.TryParse<ConstantType>(type, out constantType);
                ParseVariableDefaultValueOrTargetAddress(match, out SetValueType valueType, out ILParam value);
                // For each variable name in match, create new model object
                foreach (Variable variable in this.CreateVariablesObjectsForNames(blockType, variableNames, type, valueType, value))
                {
                    // Every value parsed here is a constant value
                    if (variable.Value != null)
                        variable.Value.DataType = (int)constantType;
                    yield return variable;
                }
            }
        }

        private IEnumerable<Variable> CreateVariablesObjectsForNames(VariableType blockType, string variableNames, string type, SetValueType valueType, ILParam value)
        {
            // Names end at whitespace, a comma or a line end; an empty names string matches
            // nothing and yields no variables.
            MatchCollection namesMatches = _namesPattern.Matches(variableNames);
            foreach (Match namesMatch in namesMatches)
            {
                var variableName = namesMatch.Groups["name"].Value;
                yield return new Variable
                {
                    Name = variableName,
                    Type = type,
                    VariableType = blockType,
                    Value = value,
                    ValueType = valueType,
                };
            }
        }

        /// <summary>
        /// Chooses how a declaration initializes its variables: := gives Constant, AT gives
        /// RelativeAddress, and neither gives None with a null value.
        /// </summary>
        private void ParseVariableDefaultValueOrTargetAddress(Match match, out SetValueType valueType, out ILParam value)
        {
            // Check if variable has parsed value
            bool hasValue = match.Groups["value"].Success;
            // Check if variable is direct variable
            bool isDirect = match.Groups["relative_address"].Success;
            // Throw exception when variable has value and is directly linked with memory address
            if (hasValue && isDirect)
            {
                // This exception ignores throwException, because this method receives no such
                // flag.
                throw new FormatException("Zmienna nie może mieć przypisanej naraz wartości oraz adresu.");
            }
            if (hasValue)
            {
                valueType = SetValueType.Constant;
                var pars = this._parametersParser.Parse(match.Groups["value"].Value);
                // Only the first parameter that ParametersParser returns is kept.
                value = pars[0];

                return;
            }
            else if (isDirect)
            {
                valueType = SetValueType.RelativeAddress;
                var pars = this._parametersParser.Parse(match.Groups["relative_address"].Value);
                value = pars[0];

                return;
            }

            valueType = SetValueType.None;
            value = null;
        }
    }
}
