/*
 * Sums the bytes from index 4 up to the checksum byte modulo 256 and compares with the second to
 * last byte; 68 02 02 68 10 20 30 16 passes, since 0x10 + 0x20 = 0x30.
 */
using System;

namespace IxvoNix.Connect.Protocols.TALMEREN.Handlers
{
    internal class ChecksumHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            var checksum = data[data.Length - 2];
            byte validation = 0x00;
            for (int i = 0x04; i < (data.Length - 2); i++)
            {
                validation += data[i];
            }
            if (checksum == validation)
            {
                next?.Handle(data);
            }
            else
            {
                throw new TALMERENException($"{BitConverter.ToString(data)} Bad frame checksum. Calculated: {validation} Received: {checksum}", 0xCC);
            }
        }
    }
}
