/*
 * Parses one line of instruction-list code into either an ILOperation, which is an operator with
 * one operand, or an ILFunctionCall, which is a name with a parameter list. The operand or
 * argument text is handed to ParametersParser. InternalParse picks the branch from the regex
 * groups that matched. NOT takes a separate path because it forbids an operand. At every failure
 * point, the throwException flag decides between throwing FormatException and returning null.
 */
using System;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Models;

namespace IxvoNix.Logic.Instructions.Parsers
{
    /// <summary>
    /// Klasa służąca za parser dla wszelkich prostych instrukcji.
    /// </summary>
    public class SimpleOperationParser : Parser<ILObject>
    {
        /// <summary>
        /// The first alternative needs a listed operator followed by whitespace or the end of a
        /// line, then an optional operand ending at whitespace, '(' or the line end. For example,
        /// "LD Pump01" gives operator LD and operand Pump01. The second alternative takes any other
        /// non-space word as a function name and the rest of the line as its operand list.
        /// </summary>
        private const string IL_SIMPLE_OPERATION_PATTERN = @"(?:(?:((?:\s*|^)(?<il_simple_operator>LDN|LD|STN|ST|NOT|S1|R1|S|R|CLK|CU|CD|PV|IN|PT|ANDN|AND|&|&N|ORN|OR|XORN|XOR|ADD|SUB|MUL|DIV|MOD|GT|GE|EQ|LT|LE|NE))(?:\s+|\n|\r|$)(?:(?<il_operand>\S*?)(?:\n|\r|\(|$|\s))?)|(?:\s*(?<function_name>(?:\S+))(?<il_operand_list>(?:\S|\ )*)?(?:\n|\r|\(|$|\s)))";

        private readonly Regex _parsingRegex = new Regex(IL_SIMPLE_OPERATION_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);
        private readonly ParametersParser _parametersParser = new ParametersParser();

        protected override ILObject InternalParse(string text, bool throwException)
        {
            var match = _parsingRegex.Match(text);

            if (!match.Success)
            {
                if (throwException)
                {
                    throw new FormatException("Nie udało się wczytać kodu " + text + " jako operacji lub wywołania funkcji.");
                }
                return null;
            }

            var hasOperationInstruction = match.Groups["il_simple_operator"].Success;
            // Only one alternative of the pattern can succeed in a match, so these flags select at
            // most one path.
            var hasFunctionCall = match.Groups["function_name"].Success && match.Groups["il_operand_list"].Success;

            if (hasOperationInstruction)
            {
                var simpleOperator = match.Groups["il_simple_operator"].Value;
                // The operand is empty when nothing follows the operator.
                var operand = match.Groups["il_operand"].Value;
                return InternalParseSimpleOperation(simpleOperator, operand, throwException);
            }
            else if (hasFunctionCall)
            {
                var functionName = match.Groups["function_name"].Value;
                var operandsList = match.Groups["il_operand_list"].Value;
                return InternalParseFunctionCall(functionName, operandsList, throwException);
            }
            else if(throwException)
            {
                throw new FormatException("Nie udało się wczytać kodu " + text + " jako operacji lub wywołania funkcji.");
            }
            return null;
        }

        private ILObject InternalParseFunctionCall(string function, string operands, bool throwException)
        {
            ILParam[] parameters = null;

            // An empty or whitespace-only argument list produces a call with an empty parameter
            // array. Any other text must be accepted by ParametersParser.
            if (!string.IsNullOrWhiteSpace(operands) && !_parametersParser.TryParse(operands, out parameters))
            {
                if (throwException)
                {
                    throw new FormatException($"Nie udało się wczytać wyrażenia '{operands}' jako parametrów wywołania funkcji.");
                }
                return null;
            }

            return new ILFunctionCall(function, parameters ?? Array.Empty<ILParam>());
        }

        private ILObject InternalParseSimpleOperation(string @operator, string operand, bool throwException)
        {
            // This is an ordinal, case-sensitive compare; the regex only captures the upper-case
            // "NOT".
            if (string.Equals(@operator, "NOT"))
            {
                return InternalParseNotInstruction(@operator, operand, throwException);
            }

            return InternalParseOtherSimpleInstruction(@operator, operand, throwException);
        }

        private ILObject InternalParseOtherSimpleInstruction(string @operator, string operand, bool throwException)
        {
            ILParam[] parameters;
            // ParametersParser tries the assignment forms before plain operands, so text
            // containing ':=' or '=>' is read as assignments.
            if (!_parametersParser.TryParse(operand, out parameters))
            {
                if (throwException)
                {
                    throw new FormatException($"Nie udało się wczytać wyrażenia '{operand}' jako parametru instrukcji.");
                }
                return null;
            }

            // Only the first parsed parameter becomes the operand; any others are dropped.
            return new ILOperation(@operator, parameters[0]);
        }

        private static ILObject InternalParseNotInstruction(string @operator, string operand, bool throwException)
        {
            // NOT must stand alone. Any operand text is rejected, and success uses ILParam.Empty.
            if (!string.IsNullOrEmpty(operand))
            {
                if (throwException)
                {
                    throw new FormatException("Operacja NOT nie przyjmuje żadnego parametru.");
                }
                return null;
            }

            return new ILOperation(@operator, ILParam.Empty);
        }
    }
}
