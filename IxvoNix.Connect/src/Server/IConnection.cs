/*
 * Asynchronous connection contract: open with a ConnectionRequest, then read, write or exchange
 * bytes. Each of these returns a Result and takes a PRIORITY that defaults to MEDIUM.
 */
using System.Threading.Tasks;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Server
{    
    public interface IConnection
    {
        /// <summary>
        /// Holds the request settings as the read-only interface view.
        /// </summary>
        IConnectionRequest Specification { get; }

        Task<bool> IsValidAsync();

        Task<bool> IsConnectedAsync();

        Task<bool> OpenAsync(ConnectionRequest request);

        Task<bool> CloseAsync();

        Task<Result> ReadAsync(int timeoutMultiplier, PRIORITY priority = PRIORITY.MEDIUM);
        /// <summary>
        /// Same parameters and defaults as ReadAsync.
        /// </summary>
        Task<Result> ReadDirectAsync(int timeoutMultiplier, PRIORITY priority = PRIORITY.MEDIUM);

        Task<Result> ExchangeAsync(byte[] data, int timeoutMultiplier, PRIORITY priority = PRIORITY.MEDIUM);

        Task<Result> WriteAsync(byte[] data, PRIORITY priority = PRIORITY.MEDIUM);
        /// <summary>
        /// Same parameters and defaults as WriteAsync.
        /// </summary>
        Task<Result> WriteDirectAsync(byte[] data, PRIORITY priority = PRIORITY.MEDIUM);
    }
}
