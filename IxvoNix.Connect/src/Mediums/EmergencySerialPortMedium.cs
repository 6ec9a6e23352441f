/*
 * Wraps a System.IO.Ports.SerialPort as an IConnectionMedium, logging most failures through Trace
 * with a per-instance id and reporting them through return values. The factory hands in a port
 * with its settings already in place. Open opens it, Write sends a frame and drops pending input,
 * and Read or ReadByte then collect the reply until the port's read timeout. Viable goes false
 * only when closing fails. The next Open then rebuilds the port from the old port's name, baud
 * rate, parity, data bits and stop bits before opening it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using IxvoNix.Connect.Models;

namespace IxvoNix.Connect.Mediums
{
    public class EmergencySerialPortMedium : IConnectionMedium
    {
        #region Constants

        private const int INITIAL_READ_BUFFER_SIZE = 128;
        private const string DATE_TIME_FORMAT = "yyy-MM-dd HH:mm:ss,fff";

        #endregion

        #region Class members of instance/state

        /// <summary>
        /// Not readonly because Open replaces it with a fresh SerialPort once the medium is no
        /// longer viable.
        /// </summary>
        private          SerialPort _port;
        /// <summary>
        /// 32-character hex Guid ("N" format) used only to tie Trace lines to this instance.
        /// </summary>
        private readonly string     _instanceIdent;

        #endregion

        #region Instance members

        #region IConnectionMedium implementation members

        /// <summary>
        /// Starts true in the constructor, is set false by a failed Close and is set back to true
        /// when Open rebuilds the port.
        /// </summary>
        public bool Viable { get; private set; }

        public bool Connected
        {
            get
            {
                // Any exception from querying the port reads as not connected instead of
                // propagating.
                try
                {
                    return _port.IsOpen;
                }
                catch
                {
                    return false;
                }
            }
        }

        public int ReadTimeout
        {
            // Milliseconds, passed straight to the port; it bounds each single ReadByte call, so
            // ParseIn's multiplier-times-base value applies per byte, not per frame.
            get => _port.ReadTimeout;
            set => _port.ReadTimeout = value;
        }

        public int WriteTimeout
        {
            get => _port.WriteTimeout;
            set => _port.WriteTimeout = value;
        }

        private byte[] dataReadBuffer = new byte[INITIAL_READ_BUFFER_SIZE];

        #endregion

        #endregion

        #region Private constructors

        internal EmergencySerialPortMedium(SerialPort port)
        {
            _instanceIdent = Guid.NewGuid().ToString("N");
            _port = port;
            // Set before the port is opened; the port raises both lines once it opens.
            _port.RtsEnable = true;
            _port.DtrEnable = true;

            Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}: Creating new GodSerialPortMedium instance, Id: {_instanceIdent} ");
            Trace.WriteLine( $"Serial port parameters: Name:{_port.PortName}, Baud:{_port.BaudRate}, Parity: {_port.Parity}," +
                             $" DataBits:{_port.DataBits}, StopBits:{_port.StopBits}");

            Viable = true;
        }

        #endregion

        #region IConnectionMedium implementation members

        /// <inheritdoc />
        public bool Close()
        {
            try
            {
                _port.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}: Could not close serial port, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                // A port that could not be closed is flagged non-viable, so the factory prunes it
                // on its next CreateMedium, and Open rebuilds it if it is called again.
                Viable = false;
            }
            // Reports the port's real state, so a failed Close returns false while the port stays
            // open.
            return !_port.IsOpen;
        }

        /// <inheritdoc />
        public int ReadByte()
        {
            return _port.ReadByte();
        }

        /// <inheritdoc />
        public bool Compare(ConnectionRequest request)
        {
            // Stop bits and parity are compared by their underlying numbers because the request
            // uses the library's own enum types rather than the System.IO.Ports ones; all five
            // settings must match for the factory to reuse this instance.
            return string.Equals(request.PortName, _port.PortName) &&
                   request.BaudRate  == _port.BaudRate  &&
                   request.DataBits  == _port.DataBits  &&
                   Convert.ToInt32(request.StopBits) == Convert.ToInt32(_port.StopBits) &&
                   Convert.ToInt32(request.Parity)   == Convert.ToInt32(_port.Parity);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _port.Dispose();
        }

        /// <inheritdoc />
        public bool Open()
        {
            if (Viable)
            {
                try
                {
                    // Open failures are logged and swallowed; the caller sees them only through
                    // the false return.
                    _port.Open();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}:Could not open serial port, Id: {_instanceIdent}");
                    Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                }
            }
            else if (_port != null)
            {
                // The port is rebuilt from the old port's five settings, and the recursive call
                // then takes the Viable branch, so it recurses only once.
                _port = new SerialPort(_port.PortName,
                                       _port.BaudRate,
                                       _port.Parity,
                                       _port.DataBits,
                                       _port.StopBits);
                Viable = true;
                Open();
            }
            return _port.IsOpen;
        }

        /// <inheritdoc />
        public byte[] Read()
        {
            // Throws instead of returning null, so callers must Open first.
            if (!_port.IsOpen)
                throw new InvalidOperationException("Cannot read from port that is not opened");

            // Reads until a negative byte value is returned or the read times out. On a timeout
            // the bytes collected so far are returned, or null when none arrived.
            List<byte> result = new List<byte>(INITIAL_READ_BUFFER_SIZE);
            try
            {
                int curByte = _port.ReadByte();
                while (curByte >= 0)
                {
                    result.Add((byte) curByte);
                    curByte = _port.ReadByte();
                }
            }
            catch (TimeoutException)
            {
                return result.Count > 0 ? result.ToArray() : null;
            }
            catch (Exception e)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}: Could not read data from serial port, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {e.GetType().Name}, Message: {e.Message}");
                // Any other failure throws away the bytes already gathered.
                return null;
            }

            return result.ToArray();
        }

        /// <inheritdoc />
        public bool Write(byte[] frame)
        {
            if (!_port.IsOpen)
                throw new InvalidOperationException("Cannot write to port that is not opened");

            try
            {
                _port.Write(frame, 0, frame.Length);
                // Drops whatever is still in the receive buffer after sending, so the following
                // Read or ReadByte sees only bytes that arrive from here on and stale input is not
                // taken for the reply.
                _port.DiscardInBuffer();
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}: Could not close serial port, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                // A failed write leaves Viable unchanged, unlike Close.
                return false;
            }
        }

        /// <inheritdoc />
        public bool Clear()
        {
            try
            {
                // Empties both the receive and the transmit buffers; any exception is logged and
                // turned into false.
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}: Could not clear serial port, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                return false;
            }
        }
        #endregion
    }
}
