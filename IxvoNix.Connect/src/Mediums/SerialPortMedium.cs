using RJCP.IO.Ports;
using IxvoNix.Connect.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;

namespace IxvoNix.Connect.Mediums
{
    /// <summary>
    /// Class that implements the <see cref="IConnectionMedium"/> interface for communication with devices using the serial port 
    /// </summary>
    public class SerialPortMedium : IConnectionMedium
    {
        /// <summary>
        /// Initial buffer size used whe reading from the serial port
        /// </summary>
        private const int INITIAL_READ_BUFFER_SIZE = 128;
        /// <summary>
        /// Format string used when logging.
        /// </summary>
        private const string DATE_TIME_FORMAT = "yyy-MM-dd HH:mm:ss,fff";
        /// <summary>
        /// Serial port object
        /// </summary>
        private SerialPortStream _port;
        /// <summary>
        /// Copy of the settings passed to the constructor; Open() tries to open it and then always
        /// disposes it, so it can be opened at most once per instance.
        /// </summary>
        private SerialPort _parameterSettingPort;
        private string _instanceIdent;
        /// <summary>
        /// Flag indicating whether the connection is still viable(can be safely reopened).   
        /// </summary>
        public bool Viable { get; private set; }

        /// <summary>
        /// Get the status if the connection(the port is open).
        /// </summary>
        public bool Connected
        {
            get
            {
                // IsOpen can throw on a disposed or failed stream; any exception reads as not
                // connected.
                try
                {
                    return _port?.IsOpen == true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Get or set the read timeout. If port is not opened the value is discarded.
        /// </summary>
        public int ReadTimeout
        {
            // Reads and writes go straight to the stream, so they throw if _port is null.
            get { return _port.ReadTimeout; }
            set { _port.ReadTimeout = value; }
        }

        /// <summary>
        /// Get or set the write timeout. If port is not opened the value is discarded.
        /// </summary>
        public int WriteTimeout
        {
            get { return _port.WriteTimeout; }
            set { _port.WriteTimeout = value; }
        }

        internal SerialPortMedium(SerialPort port)
        {
            _instanceIdent = Guid.NewGuid().ToString("N");
            // Only name, baud, data bits, parity and stop bits are copied from the given port; its
            // handshake and timeout settings are not.
            _port = new SerialPortStream(port.PortName, port.BaudRate, port.DataBits, port.Parity, port.StopBits);
            // Read() drains until a read fails, so this 100 ms is also the quiet gap that ends a
            // frame.
            _port.ReadTimeout = 100;
			_parameterSettingPort = port;
            // RTS and DTR are both raised before opening.
            _port.RtsEnable = true;
            _port.DtrEnable = true;
			Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ": Creating new SerialPortMedium instance, Id: "+ _instanceIdent +" ");
            Trace.WriteLine(String.Format("Serial port parameters: Name:{0}, Baud:{1}, Parity: {2},", _port.PortName, _port.BaudRate, _port.Parity) +
                                           String.Format(" DataBits:{0}, StopBits:{1}", _port.DataBits, _port.StopBits));
            Viable = true;
        }

        public bool Open()
        {
            // A viable instance opens in two stages; a non-viable one builds a new stream from the
            // old one's settings and retries.
            if (Viable)
            {
                try
                {
                    // Failure here is only logged; the direct open below still runs and decides
                    // the result.
                    _parameterSettingPort.Open();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ":Could not open serial port, Id: "+ _instanceIdent);
                    Trace.WriteLine("Exception: " + e.GetType().Name + ", Message: " + e.Message);
                }
                finally
                {
                    // Disposed in every case, so a later Open() on this instance calls Open() on a
                    // disposed port and lands in the catch above.
                    _parameterSettingPort.Dispose();
                }

                try
                {
                    _port.OpenDirect();
                    Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ":Port opened directly, Id: " + _instanceIdent);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ":Could not open direct serial port, Id: " + _instanceIdent);
                    Trace.WriteLine("Exception: " + e.GetType().Name + ", Message: " + e.Message);
                }

                // A failed open marks the instance non-viable, so the next Open() takes the
                // rebuild branch.
                if (!_port.IsOpen)
                    Viable = false;
            }  
            else if (_port != null)
            {
                // The rebuilt stream gets the five line settings plus the 100 ms read timeout and
                // the RTS and DTR flags set in the constructor.
                _port = new SerialPortStream(_port.PortName, _port.BaudRate, _port.DataBits, _port.Parity, _port.StopBits);
                _port.ReadTimeout = 100;
                _port.RtsEnable = true;
                _port.DtrEnable = true;
                Viable = true;
                // The recursive call runs with Viable true, so it recurses at most once per call.
                Open();
            }

            return _port.IsOpen;
        }

        public bool Close()
        {
            try
            {
                _port.Close();
                Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ":Port closed, Id: " + _instanceIdent);
            }
            catch (Exception e)
            {
                Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ": Could not close serial port, Id: "+ _instanceIdent);
                Trace.WriteLine("Exception: " + e.GetType().Name + ", Message: " + e.Message);
                // Only a failed close marks the instance non-viable; a normal close leaves it
                // reusable.
                Viable = false;
            }

            // Success means the port ended up closed, even after an exception.
            return !_port.IsOpen;
        }

        /// <summary>
        /// Write whole frame  
        /// </summary>
        /// <returns>True if successfull, False otherwise. </returns>
        /// <exception cref="InvalidOperationException">Attempting to write without an opened port.</exception>
        public bool Write(byte[] frame)
        {
            if (!_port.IsOpen)
                throw new InvalidOperationException("Cannot write to port that is not opened");

            try
            {
                _port.Write(frame, 0, frame.Length);
                // Whatever was received before or during the write is thrown away, so Read() after
                // Write() sees only later bytes.
                _port.DiscardInBuffer();
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ": Could not close serial port, Id: " + _instanceIdent);
                Trace.WriteLine("Exception: " + e.GetType().Name + ", Message: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Read all the data from the input buffer
        /// </summary>
        /// <returns>Frame or null if no is available</returns>
        /// <exception cref="InvalidOperationException">Attempting to read without an opened port.</exception>
        public byte[] Read()
        {
            if (!_port.IsOpen)
                throw new InvalidOperationException("Cannot read from port that is not opened");

            var frame = new List<byte>(INITIAL_READ_BUFFER_SIZE);
            try
            {
                int data = _port.ReadByte();
                // Bytes are gathered until ReadByte returns a negative value; the stream's own
                // timeout usually ends the loop first.
                while (data >= 0)
                {
                    frame.Add((byte)data);
                    data = _port.ReadByte();
                }
            }
            catch (TimeoutException)
            {
                // A timeout ends the frame; the bytes already collected are returned, or null if
                // none arrived.
                return frame.Count > 0 ? frame.ToArray() : null;
            }
            catch (Exception  e)
            {
                Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ": Could not read data from serial port, Id: " + _instanceIdent);
                Trace.WriteLine("Exception: " + e.GetType().Name + ", Message: " + e.Message);
                return null;
            }

            return frame.ToArray();
        }

        /// <summary>
        /// Read single byte form the input buffer
        /// </summary>
        public int ReadByte()
        {
            // No open check or exception handling here, unlike Read().
            return _port.ReadByte();
        }

        public void Dispose()
        {
            try
            {
                _port.Dispose();
                // Viable stays true if disposal throws.
                Viable = false;
            }
            catch (Exception e)
            {
                Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ": Could not dispose of serial port, Id: " + _instanceIdent);
                Trace.WriteLine("Exception: " + e.GetType().Name + ", Message: " + e.Message);
            }
        }

        public bool Compare(ConnectionRequest request)
        {
            // Only port name (ordinal, case-sensitive) and baud rate are compared; parity, data
            // bits and stop bits are ignored.
            return String.Compare(request.PortName, _port.PortName) == 0 &&
                request.BaudRate == _port.BaudRate;
        }

        public bool Clear()
        {
            try
            {
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(DateTime.Now.ToString(DATE_TIME_FORMAT) + ": Could not clear serial port, Id: " + _instanceIdent);
                Trace.WriteLine("Exception: " + e.GetType().Name + ", Message: " + e.Message);
                return false;
            }
        }
    }
}
