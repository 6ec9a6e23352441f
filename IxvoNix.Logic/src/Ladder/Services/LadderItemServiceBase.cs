/*
 * Shared grid helpers for the ladder services. They locate an element, read which of a cell's four
 * sides touch non-empty cells as a bit mask (0 left, 1 top, 2 right, 3 bottom), and choose
 * connector types from that mask, since a ConnectorType is cast straight from one. The add, remove
 * and swap services call ChangeNeighbouringConnectors or ChangeConnectorType after edits, and
 * CalculateNextConnectorType drives connector type cycling.
 */
using Common.Library;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.ViewModels;
using System;

namespace IxvoNix.Logic.Ladder.Services
{
    public class LadderItemServiceBase
    {
        public ProgramLocation LocateElement(Binding<LadderElement>[][] program, LadderElement item)
        {
            for (var i = 0; i < program.Length; i++)
            {
                for (var j = 0; j < program[0].Length; j++)
                {
                    // Returns the first match, scanning row by row, or (-1, -1) when the item is
                    // absent.
                    if (program[i][j].Content == item)
                    {
                        return new ProgramLocation(i, j);
                    }
                }
            }
            return new ProgramLocation(-1, -1);
        }

        protected void ChangeNeighbouringConnectors(Binding<LadderElement>[][] program, int row, int column)
        {
            var leftNeighbour = program[row][column - 1].Content as Connector;
            var rightNeighbour = program[row][column + 1].Content as Connector;

            if (leftNeighbour != null)
            {
                ChangeConnectorType(program, row, column - 1, leftNeighbour);
            }
            if (rightNeighbour != null)
            {
                ChangeConnectorType(program, row, column + 1, rightNeighbour);
            }

            // Vertical neighbours are refreshed only for even columns and never when the edited
            // cell is in the first or last row. They are forced to their raw mask, so a connector
            // with both horizontal sides occupied keeps its vertical bits.
            if (column % 2 == 0 && (row > 0 && row < program.Length - 1))
            {
                var topNeighbour = program[row - 1][column].Content as Connector;
                var bottomNeighbour = program[row + 1][column].Content as Connector;
                if (topNeighbour != null)
                {
                    ChangeConnectorType(program, row - 1, column, topNeighbour, forceChange: true);
                }
                if (bottomNeighbour != null)
                {
                    ChangeConnectorType(program, row + 1, column, bottomNeighbour, forceChange: true);
                }
            }
        }

        protected void ChangeConnectorType(Binding<LadderElement>[][] program, int row, int column, Connector connector, bool forceChange = false)
        {
            var neighbours = GetActiveConnectorsBits(program, row, column);
            if (connector is Rail)
            {
                // Adding 10 sets bits 1 and 3, so a rail always counts as joined above and below.
                neighbours |= 10;
            }

            if (forceChange == false && ((neighbours & 5) == 5))
            {
                connector.Type = ConnectorType.Line_0_2;
            }
            else
            {
                connector.Type = (ConnectorType)(neighbours);
            }
        }

        protected ConnectorType CalculateNextConnectorType(int currentTypeValue, int activeConnectorsInBits)
        {
            if (currentTypeValue > 15 || activeConnectorsInBits > 15)
            {
                throw new ArgumentException("Invalid values");
            }

            // With exactly two occupied sides only one shape fits, e.g. bits 0 and 3 give type 9.
            if (CountBits(activeConnectorsInBits) == 2)
            {
                return (ConnectorType)activeConnectorsInBits;
            }

            var startingIndex = Array.IndexOf(_connectorTypeValues, currentTypeValue) + 1;

            if (startingIndex >= _connectorTypeValues.Length)
            {
                startingIndex = 0;
            }

            if (CountBits(activeConnectorsInBits) == 4)
            {
                return (ConnectorType)(_connectorTypeValues[startingIndex]);
            }

            // For three possible neighbours, find next closest match
            for (var i = 0; i < _connectorTypeValues.Length; i++)
            {
                if (startingIndex >= _connectorTypeValues.Length)
                {
                    startingIndex = 0;
                }

                // Types are tried in list order after the current one; a current type not in the
                // list gives index -1, so the search starts at the first entry. A type fits when
                // all its sides are occupied, and when left and right are both occupied it must
                // contain both. For example, with mask 7 and current type 5, type 3 gives (3 & 7)
                // | 5 = 7, which is not 3, so it is rejected; type 7 then gives 7 and is returned.
                var tryType = _connectorTypeValues[startingIndex];
                var foundActiveConnectors = tryType & activeConnectorsInBits;

                if ((activeConnectorsInBits & 5) == 5)
                {
                    foundActiveConnectors |= 5;
                }

                if (foundActiveConnectors == tryType)
                {
                    return (ConnectorType)tryType;
                }

                startingIndex++;
            }

            // With fewer than two occupied sides nothing in the list fits, so the type stays
            // unchanged.
            return (ConnectorType)currentTypeValue;
        }

        protected int GetActiveConnectorsBits(Binding<LadderElement>[][] program, int row, int column)
        {
            int result = 0;

            // The left test skips column 0, so the left rail never counts as a neighbour, while
            // the right rail does.
            if (column - 1 >= 1 && program[row][column - 1].Content != LadderElement.Empty)
            {
                BitUtils.SetBit(ref result, 0);
            }

            if (row - 1 >= 0 && program[row - 1][column].Content != LadderElement.Empty)
            {
                BitUtils.SetBit(ref result, 1);
            }

            if (column + 1 <= program[0].Length - 1 && program[row][column + 1].Content != LadderElement.Empty)
            {
                BitUtils.SetBit(ref result, 2);
            }

            if (row + 1 <= program.Length - 1 && program[row + 1][column].Content != LadderElement.Empty)
            {
                BitUtils.SetBit(ref result, 3);
            }

            return result;
        }

        private static int CountBits(int value)
        {
            int count;
            for (count = 0; value != 0; count++)
            {
                // Each step clears the lowest set bit, e.g. 11 becomes 10, 8, 0 for a count of 3.
                value &= value - 1;
            }

            return count;
        }

        private readonly int[] _connectorTypeValues = new[]
        {
            5, 3, 7, 6, 14, 12, 10, 13, 9, 11, 15
        };
    }
}
