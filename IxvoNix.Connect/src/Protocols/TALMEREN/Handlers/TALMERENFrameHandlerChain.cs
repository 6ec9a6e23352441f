/*
 * Checks a TALMEREN frame's header, end byte, checksum and device error code in that order after
 * rejecting null.
 */
using System;

namespace IxvoNix.Connect.Protocols.TALMEREN.Handlers
{
    public class TALMERENFrameHandlerChain : FrameHandler
    {
        public TALMERENFrameHandlerChain()
        {
            next = new HeaderHandler();
            ((HeaderHandler)next).next = new EndCharHandler();
            ((EndCharHandler)((HeaderHandler)next).next).next = new ChecksumHandler();
            ((ChecksumHandler)((EndCharHandler)((HeaderHandler)next).next).next).next = new TALMERENErrorHandler();
        }

        public override void Handle(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            next?.Handle(data);
        }

        public void AddToEnd(FrameHandler newFrameHandler)
        {
            // The walk stops at the last handler or just before the first ValidResponseHandler, so
            // in the latter case the new handler replaces that handler and everything after it.
            FrameHandler current = this;
            while (current.next != null && !(current.next is ValidResponseHandler))
            {
                current = current.next;
            }
            current.next = newFrameHandler;
        }

        public void RemoveFromEnd()
        {
            // At the last handler, setting next to null changes nothing; only a
            // ValidResponseHandler and the handlers after it are cut off.
            FrameHandler current = this;
            while (current.next != null && !(current.next is ValidResponseHandler))
            {
                current = current.next;
            }
            current.next = null;
        }
    }
}
