/*
 * Builds the fixed validation chain of checksum, then end byte, then the pass-through handler, and
 * rejects a null frame before any handler sees it.
 */
using System;

namespace IxvoNix.Connect.Protocols.IEC103.Handlers
{
    public class IEC103FrameHandlerChain : FrameHandler
    {
        public IEC103FrameHandlerChain()
        {
            Next      = new ChecksumHandler();
            Next.Next = new EndCharHandler();
            Next.Next.Next = new IEC103ErrorHandler();
        }

        public override void Handle(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            Next?.Handle(data);
        }
    }
}
