/*
 * Recognises the JMP, JMPC and JMPCN jump forms and builds an ILJump from the operator and its
 * target label. A failed match returns null, or throws a FormatException when asked to.
 */
using System;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.InstructionList;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class JumpOperationParser : Parser<ILJump>
    {
        #region Private Variables

        /// <summary>
        /// The pattern is not anchored, so it can match anywhere in the text. The target label is
        /// the first run of non-whitespace after the operator. For example, "JMPC end_loop" gives
        /// the operator "JMPC" and the target "end_loop".
        /// </summary>
        private const string JUMP_OPERATION_PATTERN =
            @"(?<il_jump_operator>JMPCN|JMPC|JMP)\s+(?<label>\S+)";

        private readonly Regex _patternRegex = new Regex(JUMP_OPERATION_PATTERN, RegexOptions.Singleline |
                                                                                 RegexOptions.Compiled);

        #endregion

        #region Constructors

        #endregion

        #region Methods

        protected override ILJump InternalParse(string text, bool throwsException)
        {
            var result = _patternRegex.Match(text);
            if (!result.Success)
            {
                if (throwsException) throw new FormatException("Nie udało się wkleić kodu " + text + " jako instrukcji skoku.");

                return null;
            }

            return new ILJump(result.Groups["il_jump_operator"].Value, result.Groups["label"].Value);
        }

        #endregion
    }
}
