/*
 * Passes a frame on only when its last byte is 0x16, and otherwise throws a TALMERENException
 * showing that byte in hex.
 */
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.TALMEREN.Handlers
{
    public class EndCharHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            if (data.Last() == 0x16)
            {
                next?.Handle(data);
            }
            else
            {
                throw new TALMERENException($"{BitConverter.ToString(data)} Bad last hex, received: {Convert.ToString(data.Last(), 16)}");
            }
        }
    }
}
