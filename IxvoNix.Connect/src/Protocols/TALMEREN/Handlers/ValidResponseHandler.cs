/*
 * Checks that frame bytes 4 to 9, the six leading body bytes, equal the expected request bytes,
 * and passes the frame on if so. On a mismatch the thread sleeps 20 ms and a TALMERENException
 * names both sequences in hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IxvoNix.Connect.Protocols.TALMEREN.Handlers
{
    public class ValidResponseHandler : FrameHandler
    {
        private IEnumerable<byte> reqPreamble;

        public ValidResponseHandler(IEnumerable<byte> framePreamble)
        {
            this.reqPreamble = framePreamble;
        }

        public override void Handle(byte[] data)
        {
            var postamble = data.Skip(4).Take(6);
            if (reqPreamble.SequenceEqual(postamble))
            {
                next?.Handle(data);
            }
            else
            {
                Thread.Sleep(20);
                var fe = $"Response was not valid request answer. REQ: {BitConverter.ToString(reqPreamble.ToArray())} RESP: {BitConverter.ToString(postamble.ToArray())}";
                throw new TALMERENException(fe);
            }
        }
    }
}
