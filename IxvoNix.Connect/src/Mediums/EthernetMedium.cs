/*
 * Implements a TCP connection medium to one fixed IP endpoint, connecting with a bounded wait and
 * exposing the client and its NetworkStream. The constructor creates a TcpClient with short send
 * and receive timeouts. Open replaces that client with a fresh one and connects, and Read,
 * ReadByte and Write then use the stream or socket it opened. Connected combines the socket state,
 * Viable and the stream. An exception while checking it, a failure in Write or Close, a non-IO
 * failure in Read, or Dispose sets Viable false. Nothing in the class sets Viable back to true, so
 * the factory drops such a medium from its cache on its next CreateMedium.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IxvoNix.Connect.Models;

namespace IxvoNix.Connect.Mediums
{
    public class EthernetMedium : IEthernetMedium
    {
        #region Constants

        /// <summary>
        /// Milliseconds; applied to every client GetClient creates, and ReadTimeout can change it
        /// on a connected client.
        /// </summary>
        private const int CLIENT_RECEIVE_TIMEOUT = 50;
        private const int CLIENT_SEND_TIMEOUT    = 50;
        /// <summary>
        /// Longest wait, in milliseconds, for BeginConnect to complete inside Open.
        /// </summary>
        private const int CONNECTION_OPEN_TIMEOUT = 300;
        private const int INITIAL_READ_BUFFER_SIZE = 128;
        private const string DATE_TIME_FORMAT = "yyy-MM-dd HH:mm:ss,fff";

        #endregion

        #region Class members of instance/state

        private TcpClient _currentClient;
        /// <summary>
        /// Assigned only by a successful Open and read by ReadByte and the Connected check, so
        /// before then ReadByte throws and the Connected check falls into its catch.
        /// </summary>
        private NetworkStream _stream;
        private IPEndPoint     _remoteEP;
        private readonly string                  _instanceIdent;
        private readonly TimeSpan _connectionTryTimeout = TimeSpan.FromMilliseconds(CONNECTION_OPEN_TIMEOUT);

        #endregion

        #region Instance members

        #region IConnectionMedium implementation members

        public bool Viable { get; private set; }

        public bool Connected
        {
            get => GetClientConnectionState();
        }

        public int ReadTimeout
        {
            // Returns 0 and ignores writes while the client is not connected, so a timeout set by
            // ParseIn only takes effect after Open; WriteTimeout has no such guard.
            get => _currentClient.Connected ? _currentClient.ReceiveTimeout : 0;
            set
            {
                if (_currentClient.Connected)
                    _currentClient.ReceiveTimeout = value;
            }
        }

        public int WriteTimeout
        {
            get => _currentClient.SendTimeout;
            set => _currentClient.SendTimeout = value;
        }

        #endregion

        #region IEthernetMediumImplementation

        /// <summary>
        /// Open replaces the client, so a reference taken before an Open can point to a discarded
        /// client.
        /// </summary>
        public TcpClient Client => _currentClient;

        #endregion

        #endregion

        #region Private constructors

        internal EthernetMedium(IPAddress ipAddress, UInt16 portNumber)
        {
            _remoteEP       = new IPEndPoint(ipAddress, portNumber);
            // A client exists from construction so the timeout properties can be used before Open;
            // Open discards it for a new one.
            _currentClient  = GetClient();
            _instanceIdent  = Guid.NewGuid().ToString("N");

            Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}: Creating new EthernetMedium instance, Id: {_instanceIdent} ");
            Trace.WriteLine($"Ethernet port parameters: Address:{_remoteEP.Address}, Port:{_remoteEP.Port}");

            Viable          = true;
        }

        /// <summary>
        /// Public factory for a client with the short default timeouts; calling it does not change
        /// this medium's state.
        /// </summary>
        public TcpClient GetClient()
        {
            return new TcpClient
                   {
                       ReceiveTimeout = CLIENT_RECEIVE_TIMEOUT,
                       SendTimeout    = CLIENT_SEND_TIMEOUT,
                   };
        }

        #endregion

        #region Private helpers

        private bool GetClientConnectionState()
        {
            try
            {
                // All three must hold: the socket reports connected, the medium is still viable,
                // and the stream exists and can be read.
                return _currentClient.Client.Connected && Viable && _stream.CanRead;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}:Could not get ethernet connection state, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                // Any exception, such as _stream still being null before the first successful
                // Open, marks the medium non-viable, and nothing here sets it back.
                Viable = false;
                return false;
            }
        }

        #endregion

        #region IConnectionMedium implementation members

        /// <inheritdoc />
        public bool Open()
        {
            // Already connected: the existing client and stream are kept.
            if (Connected)
            {
                return true;
            }

            // Each attempt uses a fresh client because a closed or disposed TcpClient cannot
            // connect again.
            _currentClient = GetClient();
            try
            {
                var result = _currentClient.BeginConnect(_remoteEP.Address, _remoteEP.Port, null, null);
                // Waits at most CONNECTION_OPEN_TIMEOUT; if the connect completed with an error,
                // GetStream throws and the catch returns false.
                bool success = result.AsyncWaitHandle.WaitOne(_connectionTryTimeout);
                if (success)
                {
                    _stream = _currentClient.GetStream();
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}:Could not open ethernet connection, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                
                return false;
            }
        }

        /// <inheritdoc />
        public bool Close()
        {
            // Close on an unconnected medium does nothing and reports success.
            if (!Connected)
            {
                return true;
            }
            try
            {
                _currentClient.Close();
                _currentClient.Client.Dispose();
                _currentClient.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}:Could not close ethernet connection, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                Viable = false;
                return false;
            }
        }

        /// <inheritdoc />
        public bool Write(byte[] frame)
        {
            try
            {
                // Sends through the raw socket rather than the NetworkStream; the send timeout set
                // through WriteTimeout applies.
                _currentClient.Client.Send(frame);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}:Could not write to ethernet connection, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                // A failed send marks the medium non-viable.
                Viable = false;
            }
            return false;
        }

        /// <inheritdoc />
        public byte[] Read()
        {
            // A single stream read of at most 128 bytes: a longer reply is split across calls, and
            // whatever arrived by then is returned as it is.
            byte[] buffer = new byte[INITIAL_READ_BUFFER_SIZE];
            int    size   = 0;
            try
            {
                size = GetStream()
                      .Read(buffer, 0, buffer.Length);
            }
            catch (IOException)
            {
                // IOException, which includes a receive timeout, returns null without touching
                // Viable.
                return null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}:Could not write to ethernet connection, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                // Other failures, including the null stream GetStream returns when not connected,
                // mark the medium non-viable and fall through to the size check, which returns
                // null.
                Viable = false;
            }

            if (size <= 0)
            {
                return null;
            }

            // Trims the buffer to the bytes actually read, e.g. 7 bytes read give a 7-byte array.
            return buffer.Take(size)
                         .ToArray();
        }

        /// <inheritdoc />
        public int ReadByte()
        {
            // Reads from the stream saved by Open; a receive timeout here throws an IOException,
            // which ParseIn recognises by its socket error code.
            return _stream.ReadByte();
        }

        #endregion

        #region IEthernetMedium implementation members

        /// <inheritdoc />
        public Stream GetStream()
        {
            // Returns null instead of throwing when the medium is not connected or the client
            // cannot supply a stream.
            if (Connected)
            {
                try
                {
                    return _currentClient.GetStream();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}:Could not get stream from ethernet connection, Id: {_instanceIdent}");
                    Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
                }
            }

            return null;
        }

        #endregion

        #region IDisposable implementation members


        /// <inheritdoc />
        public void Dispose()
        {
            try
            {
                _currentClient.Dispose();
                // A disposed medium is marked non-viable, so the factory drops it from its cache.
                Viable = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{DateTime.Now.ToString(DATE_TIME_FORMAT)}: Could not dispose of ethernet connection, Id: {_instanceIdent}");
                Trace.WriteLine($"Exception: {ex.GetType().Name}, Message: {ex.Message}");
            }
        }
        #endregion

        #region IConnectionMediumImplementation

        public bool Compare(ConnectionRequest request)
        {
            // A request whose Address does not parse as an IP address never matches this medium.
            if (IPAddress.TryParse(request.Address, out IPAddress ipAddress))
            {
                bool addressEqual = ipAddress.Equals(_remoteEP.Address);
                bool portEqual    = request.Port == _remoteEP.Port;
                return portEqual && addressEqual;
            }
            return false;
        }

        /// <inheritdoc />
        public bool Clear()
        {
            try
            {
                // Clearing is one read of up to 128 pending bytes whose result is thrown away; any
                // further pending data stays, and because Read catches its own errors this
                // normally returns true.
                this.Read();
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
