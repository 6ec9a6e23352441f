/*
 * Places elements into the ladder grid and validates placement requests. In this grid, even
 * columns hold connectors, odd columns hold every other item, and the first and last columns are
 * rails. CanInsertElement checks a request before InsertElement writes the cell. InsertElement
 * then completes the rung: a coil pads the row to the right rail, a gap between two adjacent items
 * gets a joining connector, and touching connectors are reshaped from their neighbours.
 */
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Requests;
using IxvoNix.Logic.ViewModels;
using System;

namespace IxvoNix.Logic.Ladder.Services
{
    public class LadderItemAddService : LadderItemServiceBase
    {
        public void InsertElement(Binding<LadderElement>[][] program, AddItemRequest request)
        {
            if (IsFunctionBlock(request.Item))
            {
                FunctionBlock block = request.Item as FunctionBlock;
                AddFunctionBlockToDiagram(block, program, request.Row, request.Column);
            }
            else
            {
                program[request.Row][request.Column].Content = request.Item;
                if (IsCoil(request.Item))
                {
                    FillEmptySpacesUpToRightRail(program, request.Row, request.Column);
                }

                // When the cell to the left is empty and the item two columns left is a coil,
                // contact or filler, a connector is inserted at column - 1 to join them. The
                // recursive call carries a connector, so it only runs FitConnectorType and
                // recurses no further.
                if (IsItemCoilOrContactOrFiller(request.Item) && NoContactOnLeftSide(program, request.Row, request.Column) && IsCoilOrContactOnLeftSide(program, request.Row, request.Column))
                {
                    InsertElement(program, AddItemRequest.Create(new Connector(), request.Row, request.Column - 1));
                }

                if (IsConnector(request.Item))
                {
                    FitConnectorType(program, request.Row, request.Column);
                }
                else
                {
                    ChangeNeighbouringConnectors(program, request.Row, request.Column);
                }
            }
        }

        /// <summary>
        /// Inputs go in the rows directly below the block cell in the same column, and outputs go
        /// in those rows two columns to the right. For example, a block at (4, 3) with two inputs
        /// and one output fills (5, 3), (6, 3) and (5, 5).
        /// </summary>
        private void AddFunctionBlockToDiagram(FunctionBlock block, Binding<LadderElement>[][] program, int row, int column)
        {
            program[row][column].Content = block;

            // Insert inputs of the block
            for (var i = 0; i < block.InputElements.Length; i++)
            {
                var input = block.InputElements[i];
                program[row + 1 + i][column].Content = input;
            }

            // Insert outputs of the block
            for (var i = 0; i < block.OutputsElements.Length; i++)
            {
                var output = block.OutputsElements[i];
                program[row + 1 + i][column + 2].Content = output;
            }
        }

        private bool IsFunctionBlock(LadderElement item)
        {
            return item is FunctionBlock;
        }
        private bool IsConnector(LadderElement item)
        {
            return item is Connector;
        }

        private bool IsCoil(LadderElement item)
        {
            return item is Coil;
        }

        private bool NoContactOnLeftSide(Binding<LadderElement>[][] program, int row, int column)
        {
            return program[row][column - 1].Content == LadderElement.Empty;
        }

        private static bool IsItemCoilOrContactOrFiller(LadderElement item)
        {
            return (item is Coil || item is Contact || item is Filler);
        }

        private void FitConnectorType(Binding<LadderElement>[][] program, int row, int column)
        {
            var itemAsConnector = program[row][column].Content as Connector;
            var connectorNeighbours = GetActiveConnectorsBits(program, row, column);

            // Bits are 0 left, 1 top, 2 right and 3 bottom. When left and right are both occupied
            // (mask 5), the connector becomes a straight line and its neighbours are left alone.
            // Otherwise its type is the raw mask, e.g. top plus right gives 2 + 4 = 6, and
            // adjacent connectors are refreshed.
            if ((connectorNeighbours & 5) == 5)
            {
                itemAsConnector.Type = ConnectorType.Line_0_2;
            }
            else
            {
                itemAsConnector.Type = (ConnectorType)(connectorNeighbours);
                ChangeNeighbouringConnectors(program, row, column);
            }
        }

        private void FillEmptySpacesUpToRightRail(Binding<LadderElement>[][] program, int row, int column)
        {
            for (var i = column; i < program[0].Length; i++)
            {
                if (program[row][i].Content == LadderElement.Empty)
                {
                    // Odd columns get a Filler and even columns a Connector, matching the column
                    // layout.
                    program[row][i].Content = i % 2 != 0 ? (LadderElement)new Filler() : new Connector();
                }
            }
            ChangeNeighbouringConnectors(program, row, program[0].Length - 2);
        }

        internal bool CanInsertElement(Binding<LadderElement>[][] program, AddItemRequest request)
        {
            // The checks short-circuit in order. The null test runs before any request member is
            // read, and the space check, which throws for non-blocks, runs only for function
            // blocks.
            return RequestValid(request)
                && NotOnRailPosition(program, request.Column)
                && ValidItemTypeForSpecifiedColumn(program, request.Column, request.Item)
                && (IsNotFunctionBlock(request) || ThereIsEnoghSpaceForBlock(program, request));
        }

        private bool IsNotFunctionBlock(AddItemRequest request)
        {
            return request.Item is FunctionBlock == false;
        }

        private bool ThereIsEnoghSpaceForBlock(Binding<LadderElement>[][] program, AddItemRequest request)
        {
            var r = request.Item as FunctionBlock ?? throw new ArgumentException("Item is not FunctionBlock");
            // Uses fixed bounds of 25 columns and 35 rows. A block at column 19 using 4 columns
            // gives 19 + 4 + 1 = 24 < 25 and fits, while the same block at column 21 gives 26 and
            // is refused.
            return (request.Column + r.ColumnsUsed + 1) < 25
                && (request.Row + r.RowsUsed - 1) < 35;
        }

        private bool RequestValid(AddItemRequest request)
        {
            return request != null && request.Item != null
                && request.Column >= 0 && request.Column < 25
                && request.Row >= 0 && request.Row < 35;
        }

        private bool ValidItemTypeForSpecifiedColumn(Binding<LadderElement>[][] program, int column, LadderElement item)
        {
            return (item is Connector && column % 2 == 0)
                || (item is Connector == false && column % 2 != 0);
        }

        private bool NotOnRailPosition(Binding<LadderElement>[][] program, int column)
        {
            return column != 0 && column != program[0].Length - 1;
        }

        private bool IsCoilOrContactOnLeftSide(Binding<LadderElement>[][] program, int row, int column)
        {
            // The column > 2 test keeps column - 2 from reaching the left rail or going negative.
            return column > 2 && IsItemCoilOrContactOrFiller(program[row][column - 2].Content);
        }
    }
}
