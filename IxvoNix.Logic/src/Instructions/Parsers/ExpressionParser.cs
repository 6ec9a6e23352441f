/*
 * Parses a parenthesised Instruction List expression (an operator, "(", an optional operand,
 * nested lines and a closing ")") into an ILExpression. The text between the parentheses goes to
 * an InstructionParser that was built with this instance. The resulting ILBlock gets a closing ")"
 * operation appended. The operand, if there is one, is read by ParametersParser, and its first
 * parameter becomes the expression's operand.
 */
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Models;
using System;
using System.Text.RegularExpressions;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ExpressionParser : Parser<ILExpression>
    {
        /// <summary>
        /// Not anchored, so the first operator followed by "(" anywhere in the text is used, and
        /// without IgnoreCase the operator must be upper case. The operand only follows spaces
        /// after "(", so in "OR(\nLD a\n)" the operand is empty. Content is lazy and ends at the
        /// first ")" that is not directly preceded by "*".
        /// </summary>
        private const string IL_EXPRESSION_PATTERN = @"(?<parent_operation>(?<operator>AND|&|OR|XOR|ANDN|&N|ORN|XORN|ADD|SUB|MUL|DIV|MOD|GT|GE|EQ|LT|LE|NE)\([\ ]*(?<operand>\S*)?)\s*?(?<content>(?:(?:.|\n)*?))(?:(?<!\*)\))";

        private readonly Regex _patternRegex = new Regex(IL_EXPRESSION_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly ParametersParser _parametersParser = new ParametersParser();
        private readonly InstructionParser _instructionListParser;

        public ExpressionParser()
        {
            _instructionListParser = new InstructionParser(this);
        }

        protected override ILExpression InternalParse(string text, bool throwException)
        {
            Match match = _patternRegex.Match(text);

            if (!match.Success)
            {
                if (throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać wyrażenia '" + text + "' jako Instruction List Expression");
                }
                return null;
            }

            string content = match.Groups["content"].Value;
            if (!_instructionListParser.TryParse(content, out ILBlock block))
            {
                if (throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać wyrażenia '" + content + "' jako listy instrukcji Instruction List Expression");
                }
                return null;
            }

            string mathOperator = match.Groups["operator"].Value;
            string operand = match.Groups["operand"].Value;
            block.Objects.Add(new ILOperation(")", ILParam.Empty));

            if (string.IsNullOrEmpty(operand))
            {
                return new ILExpression(mathOperator, ILParam.Empty) {NestedInstructions = block};
            }

            if (!_parametersParser.TryParse(operand, out ILParam[] parameters))
            {
                if(throwException)
                {
                    throw new FormatException(@"Nie udało się wczytać wyrażenia '" + operand + "' jako parametru instrukcji.");
                }
                return null;
            }

            return new ILExpression(mathOperator, parameters[0]) {NestedInstructions = block};
        }
    }
}
