/*
 * Heads a chain of frame checks. The constructor links a DataLengthHandler and then a
 * ModbusErrorHandler for the given Modbus type. Handle rejects null before passing the data on.
 */
using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Protocols.ModbusProtocol.Handlers
{
    public class ModbusFrameHandlerChain : FrameHandler
    {
        public ModbusFrameHandlerChain(MODBUS_TYPE type)
        {
            Next = new DataLengthHandler(type);
            Next.Next = new ModbusErrorHandler(type);
        }

        public override void Handle(byte[] data)
        {
            if (data == null)
                throw new ModbusException("Incoming modbus data null", false, 0);

            Next?.Handle(data);
        }
    }
}
