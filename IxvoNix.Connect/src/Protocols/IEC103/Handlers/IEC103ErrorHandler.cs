namespace IxvoNix.Connect.Protocols.IEC103.Handlers
{
    /// <summary>
    /// Handler passing the frame on to the next handler in the chain
    /// </summary>
    public class IEC103ErrorHandler : FrameHandler
    {
        /// <summary>
        /// Last link in the chain; it adds no check and only forwards when a further handler is
        /// attached.
        /// </summary>
        public override void Handle(byte[] data)
        {
            Next?.Handle(data);
        }
    }
}
