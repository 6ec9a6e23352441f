namespace IxvoNix.Connect.Protocols
{
    /// <summary>
    /// Interface used to define external ValidResponseHandler used to inform some handler about valid
    /// response recieved which may be important(change time etc.).
    /// </summary>
    public interface IValidResponseHandler
    {
        /// <summary>
        /// Handle the valid response data
        /// </summary>
        /// <param name="responseData">Array of data received from the device</param>
        void Handle(byte[] responseData);
    }
}
