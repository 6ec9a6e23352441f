using System;

namespace IxvoNix.Connect.Models
{
    /// <summary>
    /// Raised when a link to a device cannot be opened or stops answering during an operation.
    /// </summary>
    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message)
        {
        }
    }
}
