/*
 * Scans each row left to right and throws VerifierException, naming the row counted from 1, when a
 * Contact appears after a Coil in that row.
 */
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Exceptions;
using IxvoNix.Logic.Ladder.Interfaces;
using PLCCoil = IxvoNix.Logic.Ladder.Elements.Coil;

namespace IxvoNix.Logic.Ladder.Verification
{
    public class NoContactsAfterCoilCondition : ILadderVerifierCondition
    {
        public void Check(Base.LadderElement[,] diagramGrid)
        {
            // The column bound is exclusive of GetUpperBound, so the last column is not checked.
            for (int i = 0; i <= diagramGrid.GetUpperBound(0); i++)
            {
                // Reset for each row, so a coil in row 0 followed by a contact in row 1 passes,
                // while Contact, Coil, Contact within one row fails.
                var coilFound = false;
                for (int j = 0; j < diagramGrid.GetUpperBound(1); j++)
                {
                    if (diagramGrid[i, j] is PLCCoil)
                        coilFound = true;
                    else if (diagramGrid[i, j] is Elements.Contact && coilFound)
                        throw new VerifierException($"Element wejściowy wystąpił po elemencie wyjściowym w {i + 1} rzędzie.");
                }
            }
        }
    }
}
