using IxvoNix.Core.DataIO.Connection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using TALMEREN.Tftp.Connection.Interfaces;
using TALMEREN.Tftp.Encapsulators;
using TALMEREN.Tftp.Encapsulators.Interfaces;

namespace IxvoNix.ViewModels.Plc
{
    /// <summary>
    /// TFTP connection over a device's existing link: each TFTP frame is wrapped as a Modbus frame
    /// for the device's interface address, written raw to the link, and the raw answer is
    /// unwrapped again. The device connection is borrowed, never opened or closed here.
    /// </summary>
    public class DeviceConnectionAdapter : ITftpConnection
    {
        /// <summary>
        /// How long one exchange waits for the first answer bytes, as the UDP TFTP connection does.
        /// </summary>
        private const int RESPONSE_TIMEOUT_MS = 2000;

        private readonly DeviceConnection _connection;
        private readonly IEncapsulator _encapsulator;

        public DeviceConnectionAdapter(DeviceConnection connection)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _encapsulator = new ModbusEncapsulator(connection.DeviceInterfaceAddress);
        }

        /// <summary>
        /// Null when the write fails or nothing answers in time, as the UDP connection signals a
        /// failed exchange.
        /// </summary>
        public async Task<byte[]> ExchangeAsync(byte[] frame)
        {
            try
            {
                if (!await _connection.WriteDirectAsync(_encapsulator.Encapsulate(frame)))
                {
                    return null;
                }

                // An answer may come in several reads (an Ethernet read returns at most 128
                // bytes); it is complete when a read brings nothing more.
                var received = new List<byte>();
                var clock = Stopwatch.StartNew();
                while (true)
                {
                    byte[] part = await _connection.ReadDirectAsync();
                    if (part != null && part.Length > 0)
                    {
                        received.AddRange(part);
                    }
                    else if (received.Count > 0 || clock.ElapsedMilliseconds >= RESPONSE_TIMEOUT_MS)
                    {
                        break;
                    }
                    else
                    {
                        await Task.Delay(10);
                    }
                }

                return received.Count > 0 ? _encapsulator.Decapsulate(received.ToArray()) : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The device connection belongs to the configuration, so it stays open.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
