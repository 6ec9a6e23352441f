/*
 * Validates a TALMEREN frame by passing it through the header, end-byte, checksum and device-error
 * checks, in that order. Each link throws TALMERENException on failure, so a frame that returns
 * normally has passed all four.
 */
using System;

namespace IxvoNix.Connect.Protocols.TALMERENProtocol.Handlers
{
    /// <summary>
    ///     Łańcuch handlerów ramek.
    /// </summary>
    public class TALMERENFrameHandlerChain : FrameHandler
    {
        public TALMERENFrameHandlerChain()
        {
            Next = new HeaderHandler();
            Next.Next = new EndCharHandler();
            Next.Next.Next = new ChecksumHandler();
            Next.Next.Next.Next = new TALMERENErrorHandler();
        }
        /// <summary>
        ///     Handles the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        public override void Handle(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            Next?.Handle(data);
        }
    }
}
