/*
 * Protocol contract with three operations. Each acts on a medium and returns a Result.
 */
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;

namespace IxvoNix.Connect.Protocols
{
    /// <summary>
    /// Interface used to define a communication protocol.
    /// </summary>
    public interface IProtocol
    {
        /// <summary>
        /// handler is optional and defaults to null.
        /// </summary>
        Result ParseIn(IConnectionMedium medium, int timeoutMultiplier, IValidResponseHandler handler = null);

        Result ParseOut(byte[] data, IConnectionMedium medium);

        /// <summary>
        /// Takes the medium before the data, the reverse of ParseOut.
        /// </summary>
        Result ParseExchange(IConnectionMedium medium, byte[] data, int timeoutMultiplier);
    }
}
