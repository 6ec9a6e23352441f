/*
 * Request to place a ladder element at a grid cell. Create is the validating factory. It checks in
 * this order: a negative row, then a negative column, each raising ArgumentOutOfRangeException,
 * then a null item, raising ArgumentNullException. The public setters can still build an instance
 * without these checks.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Resolving.Graph;
using System;
using System.Linq;

namespace IxvoNix.Logic.Ladder.Requests
{
    public class AddItemRequest
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public LadderElement Item{ get; set; }

        public static AddItemRequest Create(LadderElement item, int row, int column)
        {
            // Zero is an accepted row or column; only negative values are rejected.
            if(row < 0)
            {
                throw new ArgumentOutOfRangeException("Row value from invalid range.");
            }

            if (column < 0)
            {
                throw new ArgumentOutOfRangeException("Row value from invalid range.");
            }

            if(item == null)
            {
                throw new ArgumentNullException("Item to add cannot be null");
            }

            return new AddItemRequest()
            {
                Item = item,
                Row = row,
                Column = column
            };
        }
    }
}
