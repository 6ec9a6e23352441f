/*
 * Counts the zero bytes at the start of a frame, requires at least three, and passes the frame on
 * with all of them removed; 00 00 00 00 00 02 01 03 reaches the next handler as 02 01 03.
 */
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.Modbus.Handlers
{
    internal class HeaderHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            int zeroCount = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0x00)
                {
                    zeroCount++;
                }
                else
                {
                    break;
                }
            }

            if (zeroCount >= 3)
            {
                next?.Handle(data.Skip(zeroCount).ToArray());
            }
            else
            {
                throw new ModbusException("Header lenght invalid: " + BitConverter.ToString(data));
            }
        }
    }
}
