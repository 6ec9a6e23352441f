/*
 * One condition checked against a ladder grid.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Interfaces
{
    public interface ILadderVerifierCondition
    {
        void Check(LadderElement[,] diagramGrid);
    }
}
