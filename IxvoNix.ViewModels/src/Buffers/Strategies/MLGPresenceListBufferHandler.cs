/*
 * Marks each child device of the client's configuration as connected when its bit in the presence
 * list is set. Children whose bit is clear and whose state is still undefined take the parent's
 * connection instead; other children keep their state.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    public static class MLGPresenceListBufferHandler
    {
        public static void HandleData(byte[] connectionsList, ModuleBaseViewModel client)
        {
            for (var i = 0; i < client.ConfObj.Children.Count; i++)
            {
                var track = client.ConfObj.Children[i];
                // Bits start at byte 1, eight children per byte, lowest bit first, so child 10 is
                // bit 2 of byte 2.
                if (connectionsList[1 + (i / 8)].IsBitSet(i % 8))
                {
                    track.ChangeState(DEVICE_STATE.CONNECTED);
                }
                else
                {
                    if (track.State == DEVICE_STATE.UNDEFINED)
                    {
                        track.ChangeConnection(client.ConfObj.Connection);
                    }
                }
            }
        }
    }
}
