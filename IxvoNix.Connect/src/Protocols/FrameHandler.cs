namespace IxvoNix.Connect.Protocols
{
    /// <summary>
    /// Class FrameHandler. This class is abstract.
    /// </summary>
    public abstract class FrameHandler
    {
        /// <summary>
        /// Gets or sets the next.
        /// </summary>
        /// <value>The next.</value>
        public FrameHandler Next { get; set; }

        /// <summary>
        /// Handles the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        public abstract void Handle(byte[] data);
    }
}
