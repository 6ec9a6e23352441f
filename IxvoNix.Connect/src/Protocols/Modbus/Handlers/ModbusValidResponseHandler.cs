/*
 * Confirms that a reply answers the sent request by comparing frame bytes 6 and 7, the address and
 * function code after five zero bytes and the length byte, with the request's first two bytes. A
 * mismatch throws ModbusException naming both pairs in hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Connect.Protocols.Modbus.Handlers
{
    public class ModbusValidResponseHandler : FrameHandler
    {
        private IEnumerable<byte> reqPreamble;

        public ModbusValidResponseHandler(IEnumerable<byte> framePreamble)
        {
            this.reqPreamble = framePreamble;
        }

        public override void Handle(byte[] data)
        {
            var postamble = data.Skip(6).Take(2); //Skipping ID and size bytes
            if (reqPreamble.SequenceEqual(postamble))
            {
                next?.Handle(data);
            }
            else
            {
                var fe = $"Response was not valid request answer. REQ: {BitConverter.ToString(reqPreamble.ToArray())} RESP: {BitConverter.ToString(postamble.ToArray())}";
                throw new ModbusException(fe);
            }
        }
    }
}
