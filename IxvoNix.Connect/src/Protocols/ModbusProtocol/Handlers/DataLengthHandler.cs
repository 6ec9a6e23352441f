/*
 * For Modbus TCP frames, checks that the length byte at index 5 equals the number of bytes after
 * it before passing the frame to the next handler in the chain, and throws a ModbusException
 * otherwise. RTU frames go on unchecked, and any other type is dropped without error.
 */
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.ModbusProtocol.Handlers
{
    public class DataLengthHandler : FrameHandler
    {
        MODBUS_TYPE _type;
        public DataLengthHandler(MODBUS_TYPE type)
        {
            this._type = type;
        }

        public override void Handle(Byte[] data)
        {
            if (this._type == MODBUS_TYPE.TCP)
            {
                if (data != null && data.Length > 5)
                {
                    // Only this single byte is compared, e.g. a 12-byte frame with data[5] = 6
                    // passes because 6 bytes follow index 5, while data[5] = 7 throws.
                    int declared = data[5];
                    int count = data.Skip(6).Count();
                    if (declared == count)
                    {
                        this.Next?.Handle(data);
                    }
                    else
                    {
                        throw new ModbusException("Data length invalid. Expected: " + declared + ". Received " + count, true);
                    }
                }
                else
                {
                    throw new ModbusException("Data length invalid. Received only " + data?.Count() + "bytes", true);
                }
            }
            else if (this._type == MODBUS_TYPE.RTU)
            {
                this.Next?.Handle(data);
            }
        }
    }
}
