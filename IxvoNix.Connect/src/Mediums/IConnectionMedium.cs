using IxvoNix.Connect.Models;
using System;
using System.Linq;

namespace IxvoNix.Connect.Mediums
{
    /// <summary>
    /// Interface representing transport medium used to communicate with the slave devices.
    /// </summary>
    public interface IConnectionMedium : IDisposable
    {
        /// <summary>
        /// Flag indicating whether the connection is still viable(can be safely reopened).   
        /// </summary>
        bool Viable { get; }

        /// <summary>
        /// Get the status if the connection(the port is open).
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Get or set the read timeout. If port is not opened the value is discarded.
        /// </summary>
        int ReadTimeout { get; set; }
        /// <summary>
        /// Get or set the write timeout. If port is not opened the value is discarded.
        /// </summary>
        int WriteTimeout { get; set; }

        /// <summary>
        /// Open the connection.
        /// </summary>
        /// <returns>True if connection was opened successfully, False otherwise.</returns>
        bool Open();

        /// <summary>
        /// Close the connection.
        /// </summary>
        /// <returns>True if connection was closed successfully, False otherwise.</returns>
        bool Close();

        /// <summary>
        /// Write whole byte frame(array).
        /// </summary>
        /// <param name="frame">Array to write.</param>
        /// <returns>True if successfull, False otherwise.</returns>
        bool Write(byte[] frame);
        /// <summary>
        /// Read all data from the input buffer of the medium.
        /// </summary>
        /// <returns>Array of bytes or null if connection is not established.</returns>
        byte[] Read();
        /// <summary>
        /// Read single byte from the input bufeer of the medium.
        /// </summary>
        /// <returns>Byte received, -1 otherwise(device is disconnected for example).</returns>
        int ReadByte();

        /// <summary>
        /// Returns true if <see cref="ConnectionRequest"/> matches properties of Medium
        /// </summary>
        /// <param name="request"><see cref="ConnectionRequest"/> instance</param>
        /// <returns>true if <see cref="ConnectionRequest"/> instance matches, false otherwise</returns>
        bool Compare(ConnectionRequest request);

        /// <summary>
        /// Discard all the data from input and output buffers.
        /// </summary>
        bool Clear();
    }
}
