/*
 * Request naming the ladder element to remove. Create rejects null with ArgumentNullException, but
 * the public setter allows an instance without that check.
 */
using IxvoNix.Logic.Ladder.Base;
using System;

namespace IxvoNix.Logic.Ladder.Requests
{
    public class RemoveItemRequest
    {
        public LadderElement Item { get; set; }

        public static RemoveItemRequest Create(LadderElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("Item to add cannot be null");
            }

            return new RemoveItemRequest()
            {
                Item = item,
            };
        }
    }
}
