/*
 * Compares a frame's checksum byte, second from the end, with the byte sum of everything from
 * index 4 up to it. The frame goes to the next handler only when the two match; otherwise
 * TALMERENException code 0xCC is thrown.
 */
using System;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers
{
    /// <summary>
    ///     Handler checksum.
    /// </summary>
    internal class ChecksumHandler : FrameHandler
    {
        /// <summary>
        ///     Handles the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="TALMERENException"></exception>
        public override void Handle(byte[] data)
        {
            var received = data[data.Length - 2];

            byte checksum = 0;

            // The sum wraps modulo 256: for payload 01 02 FF it is 0x02, the value BuildFrame
            // writes for the same data.
            for (var i = 4; i < data.Length - 2; i++)
                checksum +=  data[i];

            if (received == checksum)
            {
                Next?.Handle(data);
            }
            else
            {
                throw new TALMERENException(BitConverter.ToString(data)+ " Bad frame checksum. Calculated: " + checksum + " Received: " + received, 0xCC);
            }
        }
    }
}
