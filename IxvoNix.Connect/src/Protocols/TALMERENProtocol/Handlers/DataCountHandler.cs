/*
 * Checks that a frame's length equals the payload length declared at index 1 plus four leading and
 * two trailing bytes. It throws TALMERENException when they differ or the frame is empty.
 */
using System;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers
{
    /// <summary>
    /// Not part of TALMERENFrameHandlerChain; it also ends the chain, since it never calls Next.
    /// </summary>
    public class DataCountHandler : FrameHandler
    {
        private const int PREAMBLE_BYTES = 4;
        private const int ENDING_BYTES = 2;

        public override void Handle(byte[] data)
        {
            if (data.Length > 0)
            {
                // A declared length of 6 means the frame must be exactly 12 bytes long.
                var expected = data[1] + PREAMBLE_BYTES + ENDING_BYTES;

                if (data.Length != expected)
                {
                    throw new TALMERENException($"{BitConverter.ToString(data)} Data count mismatch. Expected: {expected} Received: {data.Length}");
                }
            }
            else
            {
                throw new TALMERENException("Data empty.");
            }
        }
    }
}
