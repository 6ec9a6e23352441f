/*
 * Replaces the diagram's interior with a new element grid and then reshapes the rail cells to
 * match. Columns 0 and the last column are not written, and null entries become
 * LadderElement.Empty.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.ViewModels;

namespace IxvoNix.Logic.Ladder.Services
{
    public class LadderDiagramSwapService : LadderItemServiceBase
    {
        public void SwapDiagram(Binding<LadderElement>[][] program, LadderElement[,] newElements)
        {
            for (int i = 0; i < program.Length; i++)
            {
                for (int j = 1; j < program[0].Length - 1; j++)
                {
                    program[i][j].Content = newElements[i, j] == null ? LadderElement.Empty : newElements[i, j];
                }
            }

            // Each rail cell's type is recomputed only after every interior cell is written, so
            // the rails see the finished layout.
            int rightRail = program[0].Length - 1;
            for (int i = 0; i < program.Length; i++)
            {
                var leftElement = program[i][0].Content as Rail;
                var rightElement = program[i][rightRail].Content as Rail;

                ChangeConnectorType(program, i, 0, leftElement, false);
                ChangeConnectorType(program, i, rightRail, rightElement, false);
            }
        }
    }
}
