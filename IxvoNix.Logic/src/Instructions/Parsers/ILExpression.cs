/*
 * Builds instructions from an IL operation, marking each one as bracketed and flagging it as
 * constant when its parameter's operand type is Constant.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces;
using IxvoNix.Logic.Models;

namespace IxvoNix.Logic.Instructions.Parsers
{
    /// <summary>
    /// Defines a class for an il expression.
    /// </summary>
    public class ILExpression : ILOperation, IRequiresResolver, ICreatesInstruction
    {
        public ILBlock NestedInstructions { get; set; }
        public ILExpression(string op, ILParam parameter) : base(op, parameter)
        {
        }

        public override IInstruction Create()
        {
            // Starts from the instruction the base operation builds, then sets two flags on it.
            Instruction instruction = base.Create() as Instruction;
            instruction.Bracket = true;
            // True only for a Constant operand type; every other operand type gives false.
            instruction.Const = IsConstant();
            return instruction;
        }

        private bool IsConstant()
        {
            return Parameter.OperandType == OperandType.Constant;
        }
    }
}
