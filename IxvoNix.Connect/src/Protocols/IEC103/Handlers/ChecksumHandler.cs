/*
 * Adds up the bytes between the header and the checksum with byte wraparound and passes the frame
 * on only when the sum equals the second-to-last byte; frames over five bytes skip a four-byte
 * header, shorter ones skip one byte.
 */
using System;

namespace IxvoNix.Connect.Protocols.IEC103.Handlers
{
    /// <summary>
    /// Handler validating checksum of request/reply
    /// </summary>
    public class ChecksumHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            var reqCheckSum = data[data.Length - 2];
            byte checksum = 0;
            for (int counter = data.Length > 5 ? 4 : 1; counter < data.Length - 2; counter++)
            {
                checksum += data[counter];
            }

            if (reqCheckSum == checksum) Next?.Handle(data);
            else throw new Exception(BitConverter.ToString(data) + " Bad frame checksum. Calculated: " + checksum + " Received: " + reqCheckSum);
        }
    }
}
