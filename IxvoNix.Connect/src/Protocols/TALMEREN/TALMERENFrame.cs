/*
 * The constructor runs only the header check on the given bytes, throwing on a mismatch, and sets
 * no field.
 */
using IxvoNix.Connect.Protocols.TALMEREN.Handlers;

namespace IxvoNix.Connect.Protocols.TALMEREN
{
    public class TALMERENFrame
    {
        private FrameHandler startHandler;
        public byte[] data;
        private byte[] rawData;
        public TALMERENFrame(byte[] _data)
        {
            startHandler = new HeaderHandler();

            startHandler.Handle(_data);
        }
    }
}
