// Stand-in for RJCP.SerialPortStream (not served here): the members SerialPortMedium calls, handed on to System.IO.Ports.SerialPort.
using System;
using System.IO.Ports;

namespace RJCP.IO.Ports
{
    /// <summary>
    /// A serial port opened without the driver's extra settings; the work is done by
    /// System.IO.Ports.SerialPort.
    /// </summary>
    public class SerialPortStream : IDisposable
    {
        private readonly SerialPort _port;

        public SerialPortStream(string port, int baud, int data, Parity parity, StopBits stopbits)
        {
            _port = new SerialPort(port, baud, parity, data, stopbits);
        }

        public string PortName => _port.PortName;
        public int BaudRate => _port.BaudRate;
        public int DataBits => _port.DataBits;
        public Parity Parity => _port.Parity;
        public StopBits StopBits => _port.StopBits;
        public bool IsOpen => _port.IsOpen;

        public int ReadTimeout { get => _port.ReadTimeout; set => _port.ReadTimeout = value; }
        public int WriteTimeout { get => _port.WriteTimeout; set => _port.WriteTimeout = value; }
        public bool RtsEnable { get => _port.RtsEnable; set => _port.RtsEnable = value; }
        public bool DtrEnable { get => _port.DtrEnable; set => _port.DtrEnable = value; }

        /// <summary>
        /// Opens the port with the line settings given at construction only.
        /// </summary>
        public void OpenDirect() => _port.Open();

        public void Close() => _port.Close();

        public void Write(byte[] buffer, int offset, int count) => _port.Write(buffer, offset, count);

        public int ReadByte() => _port.ReadByte();

        public void DiscardInBuffer() => _port.DiscardInBuffer();

        public void DiscardOutBuffer() => _port.DiscardOutBuffer();

        public void Dispose() => _port.Dispose();
    }
}
