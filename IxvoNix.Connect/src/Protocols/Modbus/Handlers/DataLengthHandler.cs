/*
 * Checks that the first byte of a frame equals the count of bytes after it, then passes the whole
 * frame on; 03 01 03 00 passes, while 05 01 03 throws ModbusException, as does a null or empty
 * frame.
 */
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.Modbus.Handlers
{
    internal class DataLengthHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            if (data != null && data.Count() > 0)
            {
                int length = data[0];
                int length2 = data.Skip(1).Count();
                if (length == length2)
                {
                    next?.Handle(data);
                }
                else
                {
                    throw new ModbusException($"Data length invalid. Expected: {length}. Received {length2}");
                }
            }
            else
            {
                throw new ModbusException($"Data length invalid. Received only {data?.Count()}bytes");
            }
        }
    }
}
