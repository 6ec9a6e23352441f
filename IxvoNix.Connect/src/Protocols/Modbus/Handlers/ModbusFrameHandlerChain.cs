/*
 * Runs a Modbus frame through the header, length and error checks in that order after rejecting
 * null; the later checks see the frame with its leading zeros removed.
 */
namespace IxvoNix.Connect.Protocols.Modbus.Handlers
{
    internal class ModbusFrameHandlerChain : FrameHandler
    {
        public ModbusFrameHandlerChain()
        {
            next = new HeaderHandler();
            next.next = new DataLengthHandler();
            next.next.next = new ModbusErrorHandler();
        }

        public override void Handle(byte[] data)
        {
            if (data == null) throw new ModbusException("Incoming modbus data null");
            next?.Handle(data);
        }
    }
}
