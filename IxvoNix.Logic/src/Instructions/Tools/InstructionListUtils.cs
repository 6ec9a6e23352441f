/*
 * Maps an operator's text to ILOperator: ")" maps to Bracket, and any other text must match an
 * enum member.
 */
using System;
using IxvoNix.Logic.Instructions;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Tools
{
    public static class InstructionListUtils
    {
        public static ILOperator ParseOperator(string op)
        {
            if (string.IsNullOrEmpty(op))
            {
                throw new ArgumentNullException("Op code must not be empty");
            }

            if (string.Equals(op, ")"))
            {
                return ILOperator.Bracket;
            }

            // Enum.Parse is case-sensitive here and throws ArgumentException for unknown names.
            return (ILOperator)Enum.Parse(typeof(ILOperator), op);
        }
    }
}
