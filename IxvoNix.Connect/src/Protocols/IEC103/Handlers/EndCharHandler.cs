/*
 * Passes a frame on only when its last byte is 0x16; otherwise it throws an IEC103Exception
 * quoting the whole frame in hex, and an empty array makes Last() throw instead.
 */
using System.Linq;

namespace IxvoNix.Connect.Protocols.IEC103.Handlers
{
    /// <summary>
    /// Handler for validation of last byte in IEC frame
    /// </summary>
    public class EndCharHandler : FrameHandler
    {
        public override void Handle(byte[] data)
        {
            if (data.Last() == 0x16)
            {
                Next?.Handle(data);
            }
            else
                throw new IEC103Exception(System.BitConverter.ToString(data)
                                      + " Bad last hex, received: " +
                                      System.Convert.ToString(data.Last(), 16));
        }
    }
}
