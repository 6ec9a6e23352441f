/*
 * Verifies that each coil, contact and connector in the inner columns is wired to compatible
 * neighbours, throwing on the first mismatch. Check walks the grid and sends coils and contacts to
 * CheckIfElementConnectedFromBothSides and connectors to CheckIfAllConnectorLinesAreConnected.
 * Connector Type is read as a bit mask of link directions. Empty cells, fillers and other elements
 * in the scanned range are not checked themselves.
 */
using Common.Library;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Exceptions;
using IxvoNix.Logic.Ladder.Interfaces;
using System;
using System.Linq;
using PLCCoil = IxvoNix.Logic.Ladder.Elements.Coil;

namespace IxvoNix.Logic.Ladder.Verification
{
    public class NoLooseConnectionCondition : ILadderVerifierCondition
    {
        public void Check(LadderElement[,] diagramGrid)
        {
            for (int row = 0; row <= diagramGrid.GetUpperBound(0); row++)
            {
                // The first and last two columns are skipped.
                for (int column = 1; column < diagramGrid.GetUpperBound(1) - 1; column++)
                {
                    if (diagramGrid[row, column] is PLCCoil || diagramGrid[row, column] is Contact)
                    {
                        CheckIfElementConnectedFromBothSides(diagramGrid, row, column);
                    }
                    else if (diagramGrid[row, column] is Connector c)
                    {
                        CheckIfAllConnectorLinesAreConnected(c, diagramGrid, row, column);
                    }
                }
            }
        }

        private void CheckIfAllConnectorLinesAreConnected(Connector connector, LadderElement[,] diagramGrid, int row, int column)
        {
            // The first four values from BitUtils.GetBits are taken as links on the left, up,
            // right and down sides, going by the neighbour each entry tests.
            var connections = BitUtils.GetBits((byte)connector.Type).Take(4).ToArray();

            if (connections[0])
            {
                // A left link must meet a coil, contact or filler; a connector or empty cell there
                // fails.
                if (column - 1 < 0 || !(diagramGrid[row, column - 1] is PLCCoil || diagramGrid[row, column - 1] is Contact || diagramGrid[row, column - 1] is Filler))
                {
                    throw new VerifierException($"Nieprawidłowa konfiguracja połączenia  w kolumnie {column} w rzędzie {row + 1}.");
                }
            }
            if (connections[1])
            {
                // An upward link must be answered from above. For example, a connector at row 2,
                // column 3 with this link set needs a connector at row 1, column 3 with bit 3, its
                // downward link, set.
                if (!(row - 1 >= 0 && diagramGrid[row - 1, column] is Connector c && BitUtils.IsBitSet((ushort)c.Type, 3)))
                {
                    throw new VerifierException($"Nieprawidłowa konfiguracja połączenia  w kolumnie {column} w rzędzie {row + 1}.");
                }
            }
            if (connections[2])
            {
                if (!(column + 1 < diagramGrid.GetUpperBound(1) && (diagramGrid[row, column + 1] is PLCCoil || diagramGrid[row, column + 1] is Contact || diagramGrid[row, column + 1] is Filler)))
                {
                    throw new VerifierException($"Nieprawidłowa konfiguracja połączenia  w kolumnie {column} w rzędzie {row + 1}.");
                }
            }
            if (connections[3])
            {
                // Mirror of the upward check: the connector below must have bit 1, its upward
                // link, set.
                if (!(row + 1 <= diagramGrid.GetUpperBound(0) && diagramGrid[row + 1, column] is Connector c && BitUtils.IsBitSet((ushort)c.Type, 1)))
                {
                    throw new VerifierException($"Nieprawidłowa konfiguracja połączenia  w kolumnie {column} w rzędzie {row + 1}.");
                }
            }
        }

        private void CheckIfElementConnectedFromBothSides(LadderElement[,] diagramGrid, int row, int column)
        {
            // Check only passes columns from 1 up to the upper bound minus 2, so neither guard
            // fires from there.
            if (column - 1 < 0)
            {
                throw new ArgumentOutOfRangeException($"Invalid element position. Element {diagramGrid[row, column]} on position ({row}, {column})");
            }

            if (column + 1 >= diagramGrid.GetUpperBound(1))
            {
                throw new ArgumentOutOfRangeException($"Invalid element position. Element {diagramGrid[row, column]} on position ({row}, {column})");
            }

            var element = diagramGrid[row, column];

            // The as casts turn a non-connector or empty neighbour into null, which fails the next
            // test.
            var leftConnector = diagramGrid[row, column - 1] as Elements.Connector;
            var rightConnector = diagramGrid[row, column + 1] as Elements.Connector;

            if (leftConnector == null || rightConnector == null)
            {
                throw new VerifierException($"Element {element.Header} w kolumnie {column + 1} w rzędzie {row + 1} nie jest odpowiednio połączony.");
            }

            // The element is reached only if the left connector links right (bit 2) and the right
            // connector links left (bit 0).
            if (!(BitUtils.IsBitSet((ushort)leftConnector.Type, 2) && BitUtils.IsBitSet((ushort)rightConnector.Type, 0)))
            {
                throw new VerifierException($"Element {element.Header} w kolumnie {column + 1} w rzędzie {row + 1} nie jest odpowiednio połączony.");
            }
        }
    }
}
