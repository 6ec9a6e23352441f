/*
 * Verifies a ladder grid.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Interfaces
{
    public interface ILadderVerifier
    {
        void Verify(LadderElement[,] program);
    }
}
