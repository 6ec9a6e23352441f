using System;
using System.IO;

namespace IxvoNix.Connect
{
    /// <summary>
    /// Connection medium type
    /// </summary>
    public enum CONNECTIONMEDIUMTYPE
    {
        /// <summary>
        /// Serial port
        /// </summary>
        [System.ComponentModel.Description("Port szeregowy")]
        SERIALPORT,

        /// <summary>
        /// Ethernet
        /// </summary>
        [System.ComponentModel.Description("Port sieciowy")]
        ETHERNET,
    }

    /// <summary>
    /// Connection protocol type
    /// </summary>
    public enum CONNECTIONPROTOCOLTYPE
    {
        /// <summary>
        /// TALMEREN protocol
        /// </summary>
        [System.ComponentModel.Description("TALMEREN")]
        TALMEREN,

        /// <summary>
        /// Modbus TCP
        /// </summary>
        [System.ComponentModel.Description("Modbus TCP")]
        MODBUS_TCP,
    }

    /// <summary>
    /// Interface for connection mediums
    /// </summary>
    public interface IConnectionMedium : IDisposable
    {
        /// <summary>
        /// Writes data to medium devices
        /// </summary>
        /// <param name="b">Bytes to be written</param>
        /// <returns>Operation success</returns>
        bool Write(byte[] b);

        /// <summary>
        /// Reads data from medium devices
        /// </summary>
        /// <returns>Read data or null</returns>
        byte[] Read();

        /// <summary>
        /// Gets a <see cref="Stream"/> for raw data operations
        /// </summary>
        /// <returns>A <see cref="Stream"/> which allows to interact with raw data</returns>
        Stream GetStream();

        /// <summary>
        /// Begin medium operation
        /// </summary>
        /// <returns>Operation success</returns>
        bool Begin();

        /// <summary>
        /// Check if medium is viable
        /// </summary>
        /// <returns>Medium viability</returns>
        bool IsViable();

        /// <summary>
        /// Check if medium is connected
        /// </summary>
        /// <returns>Medium is connected</returns>
        bool Connected();

        /// <summary>
        /// Registers a logger to medium
        /// </summary>
        /// <param name="logger">User log implentation</param>
        void Register(EventHandler<string> logger);

        /// <summary>
        /// Event: Medium event
        /// </summary>
        event EventHandler<bool> StateChanged;

        /// <summary>
        /// Disables the medium for reusing
        /// </summary>
        void Disable();

        /// <summary>
        /// Resets the medium
        /// </summary>
        /// <returns>Reset success</returns>
        bool Reset();
    }
}
