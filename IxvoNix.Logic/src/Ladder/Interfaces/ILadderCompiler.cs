/*
 * Compiles a ladder grid into instructions.
 */
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Interfaces
{
    public interface ILadderCompiler
    {
        IInstruction[] Compile(LadderElement[,] program);
    }
}
