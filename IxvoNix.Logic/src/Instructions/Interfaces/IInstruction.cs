/*
 * A read-only view of one compiled instruction. ILJump.Create fills it: Type takes an OperandType
 * code, and Negated and Bracket take the operation's two flags.
 */
namespace IxvoNix.Logic.Instructions.Interfaces
{
    public interface IInstruction
    {
        string Name { get; }
        bool Negated { get; }
        bool Bracket { get; }
        bool TrueOnly { get; }
        int Code { get; }
        string Label { get; }
        bool HasLabel { get; }
        bool Const { get; }
        int Type { get; }
        int Argument { get; }
        int Index { get; }
    }
}
