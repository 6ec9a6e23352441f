/*
 * Splits program text into instruction lines and turns each line into an ILObject inside an
 * ILBlock. Each regex match gives an optional label and its content. The content is offered to
 * specialised parsers in a fixed order, and the first one that accepts it wins. Accepted
 * instructions are numbered from 1 in order. A single unrecognised fragment fails the whole parse.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class InstructionParser : Parser<ILBlock>
    {
        #region Private Variables

        /// <summary>
        /// The pattern anchors at each line start and takes an optional "label:" followed by
        /// whitespace. If the content begins with one to five word characters, an optional space
        /// and '(', it runs greedily, across lines, to the last ')' it can reach. Otherwise it is
        /// the rest of the line. For example, "L1: ST b" gives the label "L1" and the content "ST
        /// b".
        /// </summary>
        private const string IL_INSTRUCTION_PATTERN =
            @"^\s*(?:(?:(?<Label>\S*)\:\s*?)\s+)?(?<Content>(?(?=\w{1,5}\s?\()(?:(.|\n|\r)*\))|(?:(?:\w| )*[\S](?:\S| )*)))";

        private readonly Regex _patternRegex = new Regex(IL_INSTRUCTION_PATTERN,
            RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private readonly Parser<ILExpression> _expressionParser;
        private Parser<ILReturn> _returnOperationParser = new ReturnOperatorParser();
        private Parser<ILJump> _jumpOperationParser = new JumpOperationParser();
        private Parser<ILFunctionCall> _functionCallParser = new FunctionBlockCallParser();
        private Parser<ILObject> _simpleOperationParser = new SimpleOperationParser();

        #endregion

        #region Constructors

        public InstructionParser(ExpressionParser expressionParser = null)
        {
            // A caller may inject an expression parser. Otherwise a default ExpressionParser is
            // created.
            _expressionParser = expressionParser == null ? new ExpressionParser() : expressionParser;
        }

        #endregion


        #region Methods

        protected override ILBlock InternalParse(string text, bool throwsException)
        {
            var result = _patternRegex.Matches(text);

            if (result.Count == 0)
            {
                if (throwsException) throw new FormatException("Format programu niepoprawny.");

                // An empty program returns null, or throws when the caller asked for exceptions.
                return null;
            }

            var block = new ILBlock();

            // Order only increases for recognised instructions, so the numbers stay consecutive.
            var orderNum = 1;
            foreach (Match match in result)
            {
                // Any failure discards the block built so far and returns null, or throws.
                if (!ParseInstruction(block, match.Groups["Label"].Value, match.Groups["Content"].Value,
                    ref orderNum))
                {
                    if (throwsException) throw new FormatException("Fragment kodu " + match.Groups["Content"].Value +
                                                                   " nie został rozpoznany jako kod Instruction List.");

                    return null;
                }
            }

            return block;
        }

        /// <summary>
        /// Parsers are tried in this order: expression, return, jump, function-block call, simple
        /// operation. When text fits several forms, the earlier parser takes it.
        /// </summary>
        private bool ParseInstruction(ILBlock block, string label, string content, ref int orderNum)
        {
            ILObject il = null;
            if (_expressionParser.TryParse(content, out ILExpression expression))
            {
                il = expression;
                il.Order = orderNum++;
            }
            else if (_returnOperationParser.TryParse(content, out ILReturn returnResult))
            {
                il = returnResult;
                il.Order = orderNum++;
            }
            else if (_jumpOperationParser.TryParse(content, out ILJump jumpResult))
            {
                il = jumpResult;
                il.Order = orderNum++;
            }
            else if (_functionCallParser.TryParse(content, out ILFunctionCall functionCallResult))
            {
                il = functionCallResult;
                il.Order = orderNum++;
            }
            else if (_simpleOperationParser.TryParse(content, out il))
            {
                il.Order = orderNum++;
            }
            else
            {
                return false;
            }


            // The label comes from the line regex, not from the sub-parser. It is an empty string
            // when the line has none.
            il.Label = label;
            block.Objects.Add(il);
            return true;
        }

        #endregion
    }
}
