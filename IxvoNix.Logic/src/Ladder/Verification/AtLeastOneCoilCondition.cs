/*
 * Passes as soon as any grid cell holds a Coil and otherwise throws VerifierException, so an empty
 * grid fails this check.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Exceptions;
using IxvoNix.Logic.Ladder.Interfaces;
using PLCCoil = IxvoNix.Logic.Ladder.Elements.Coil;

namespace IxvoNix.Logic.Ladder.Verification
{
    public class AtLeastOneCoilCondition : ILadderVerifierCondition
    {
        public void Check(LadderElement[,] diagramGrid)
        {
            // Whatever the names suggest, dimensions holds the bound of dimension 0 and rows the
            // bound of dimension 1; both bounds are inclusive.
            var dimensions = diagramGrid.GetUpperBound(0);
            var rows = diagramGrid.GetUpperBound(1);

            for (int x = diagramGrid.GetLowerBound(0); x <= dimensions; x++)
            {
                for (int y = diagramGrid.GetLowerBound(1); y <= rows; y++)
                {
                    if (diagramGrid[x, y] is PLCCoil)
                        return;
                }
            }
            throw new VerifierException("Nie znaleziono żadnego elementu wyjściowego");
        }
    }
}
