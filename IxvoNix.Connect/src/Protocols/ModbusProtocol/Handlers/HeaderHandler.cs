/*
 * For Modbus TCP, counts the run of leading zero bytes and forwards the frame with that run
 * removed to the next handler. It throws when fewer than three leading zeros are found. RTU frames
 * are forwarded whole as a new array.
 */
using System;
using System.Linq;

namespace IxvoNix.Connect.Protocols.ModbusProtocol.Handlers
{
    class HeaderHandler : FrameHandler
    {
        MODBUS_TYPE _type;
        public HeaderHandler(MODBUS_TYPE type)
        {
            this._type = type;
        }

        public override void Handle(Byte[] data)
        {
            if (this._type == MODBUS_TYPE.TCP)
            {
                int index = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    byte b = data[i];
                    if (b != 0x00)
                    {
                        break;
                    }
                    else
                    {
                        index++;
                    }
                }

                // For example, 00 00 00 06 01 03 counts three zeros and forwards 06 01 03. A frame
                // that is entirely zeros makes index equal its length and forwards an empty array.
                if (index >= 3)
                {
                    this.Next?.Handle(data.Skip(index).ToArray());
                }
                else
                {
                    //invalid header
                    throw new ModbusException("Header lenght invalid: " + BitConverter.ToString(data));
                }
            }
            else if (this._type == MODBUS_TYPE.RTU)
            {
                this.Next?.Handle(data.ToArray());
            }
        }
    }
}
