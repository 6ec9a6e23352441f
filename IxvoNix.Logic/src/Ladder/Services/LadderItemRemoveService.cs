/*
 * Removes elements from the ladder grid and then tidies the affected row. RemoveElement empties
 * the element's cell. Removing a coil with no coil or contact to its right also clears the rest of
 * the row up to the rail. Adjacent connectors are then reshaped, and one pass over the row drops
 * connectors and fillers that no longer join anything. A function block is removed by recursively
 * removing every non-empty cell in the rectangle it covers. CanRemoveElement rejects null
 * requests, rails and elements not found in the grid.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Requests;
using IxvoNix.Logic.ViewModels;
using Common.Library;

namespace IxvoNix.Logic.Ladder.Services
{
    public class LadderItemRemoveService : LadderItemServiceBase
    {
        public void RemoveElement(Binding<LadderElement>[][] program, RemoveItemRequest request)
        {
            ProgramLocation location = LocateElement(program, request.Item);
            if (IsFunctionBlock(request.Item))
            {
                var block = request.Item as FunctionBlock;
                RemoveFunctionBlockWithInternalElements(block, program, location);
            }
            else
            {
                program[location.Row][location.Column].Content = LadderElement.Empty;
                if (IsCoil(request.Item) && IsLastElementInRow(program, location))
                {
                    RemoveFillersAndConnectorsFromRow(program, location);
                }

                ChangeNeighbouringConnectors(program, location.Row, location.Column);

                RemoveAllLooseConnectorsAndFillersFromRow(program, location);
            }
        }

        private void RemoveFunctionBlockWithInternalElements(FunctionBlock block, Binding<LadderElement>[][] program, ProgramLocation location)
        {
            // The block cell is emptied first, so the loop, which starts at offset (0, 0), skips
            // it instead of recursing into the same block again.
            program[location.Row][location.Column].Content = LadderElement.Empty;

            for (int columnOffset = 0; columnOffset < block.ColumnsUsed; columnOffset++)
            {
                for (int rowOffset = 0; rowOffset < block.RowsUsed; rowOffset++)
                {
                    var elementToRemove = program[location.Row + rowOffset][location.Column + columnOffset].Content;
                    if (elementToRemove == LadderElement.Empty)
                    {
                        continue;
                    }
                    var elementRemoveRequest = RemoveItemRequest.Create(elementToRemove);

                    // Each covered element goes through RemoveElement, so coils and connectors
                    // inside the rectangle get the same row cleanup as a direct removal.
                    RemoveElement(program, elementRemoveRequest);
                }
            }
        }

        private bool IsFunctionBlock(LadderElement item)
        {
            return item is FunctionBlock;
        }

        private void RemoveAllLooseConnectorsAndFillersFromRow(Binding<LadderElement>[][] program, ProgramLocation location)
        {
            // Only the removed element's row is swept, in one left-to-right pass over the interior
            // columns. A cell emptied early in the pass therefore counts as empty for every later
            // cell.
            for (var i = 1; i < program[0].Length - 1; i++)
            {
                if (program[location.Row][i].Content is Connector c)
                {
                    var connectors = GetActiveConnectorsBits(program, location.Row, i);
                    // A connector is kept if at least one occupied side has a real neighbour.
                    // Above or below, that neighbour must be a connector whose own mask reaches
                    // back toward this row; left or right need only be non-empty. For example, a
                    // connector with mask 6 (top and right) whose right cell holds a contact
                    // survives even when the cell above is no connector.
                    bool isThereVerticalTopNeighbour = location.Row > 0
                        && (program[location.Row - 1][i].Content is Connector) &&
                        BitUtils.IsBitSet(GetActiveConnectorsBits(program, location.Row - 1, i), 3);
                    bool isThereVerticalBottomNeighbour = location.Row < program.Length - 1
                        && (program[location.Row + 1][i].Content is Connector) &&
                        BitUtils.IsBitSet(GetActiveConnectorsBits(program, location.Row + 1, i), 1);
                    bool isThereHorizontalLeftNeighbour = program[location.Row][i - 1].Content != LadderElement.Empty;
                    bool isThereHorizontalRightNeighbour = program[location.Row][i + 1].Content != LadderElement.Empty;

                    var match =
                        (BitUtils.IsBitSet(connectors, 1) && isThereVerticalTopNeighbour) ||
                        (BitUtils.IsBitSet(connectors, 3) && isThereVerticalBottomNeighbour) ||
                        (BitUtils.IsBitSet(connectors, 0) && isThereHorizontalLeftNeighbour) ||
                        (BitUtils.IsBitSet(connectors, 2) && isThereHorizontalRightNeighbour);
                    if (!match)
                    {
                        program[location.Row][i].Content = LadderElement.Empty;
                    }
                }
                else if (program[location.Row][i].Content is Filler f)
                {
                    // A filler survives only when a connector beside it has its side facing the
                    // filler occupied.
                    var match =
                        (program[location.Row][i - 1].Content is Connector && BitUtils.IsBitSet(GetActiveConnectorsBits(program, location.Row, i - 1), 2)) ||
                        (program[location.Row][i + 1].Content is Connector && BitUtils.IsBitSet(GetActiveConnectorsBits(program, location.Row, i + 1), 0));
                    if (!match)
                    {
                        program[location.Row][i].Content = LadderElement.Empty;
                    }
                }
            }
        }

        public bool CanRemoveElement(Binding<LadderElement>[][] program, RemoveItemRequest request)
        {
            return RequestValid(request) && IsNotRail(request.Item) && IsInProgram(program, request.Item);
        }

        private bool IsCoil(LadderElement item)
        {
            return item is Coil;
        }

        private void RemoveFillersAndConnectorsFromRow(Binding<LadderElement>[][] program, ProgramLocation location)
        {
            // Clears every cell after the coil up to, but not including, the right rail. It then
            // refreshes the connectors beside the last interior cell, which includes the rail.
            for (var i = location.Column + 1; i < program[0].Length - 1; i++)
            {
                program[location.Row][i].Content = LadderElement.Empty;
            }
            ChangeNeighbouringConnectors(program, location.Row, program[0].Length - 2);
        }

        private bool IsLastElementInRow(Binding<LadderElement>[][] program, ProgramLocation location)
        {
            // Only coils and contacts count here, so trailing fillers and connectors do not stop
            // the coil from being treated as the row's end.
            for (var j = location.Column + 1; j < program[0].Length; j++)
            {
                if (program[location.Row][j].Content is Coil || program[location.Row][j].Content is Contact)
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsInProgram(Binding<LadderElement>[][] program, LadderElement item)
        {
            var location = LocateElement(program, item);
            // LocateElement signals absence with (-1, -1).
            return location.Row >= 0 && location.Column >= 0;
        }

        private bool RequestValid(RemoveItemRequest request)
        {
            return request != null && request.Item != null;
        }

        private bool IsNotRail(LadderElement item)
        {
            return item is Rail == false;
        }
    }
}
