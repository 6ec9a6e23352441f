// Stand-in for the device (stubs/Device): the TCP side shared by its Modbus and TALMEREN servers on 127.0.0.1; not a real device.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IxvoNix.DeviceStub
{
    /// <summary>
    /// A server on 127.0.0.1 taking any number of connections, each served by ServeStreamAsync
    /// until the client goes away.
    /// </summary>
    internal abstract class TcpServer
    {
        private readonly TcpListener _listener;
        private readonly bool _verbose;
        private readonly string _name;

        protected TcpServer(string name, int port, bool verbose)
        {
            _name = name;
            _verbose = verbose;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            _ = AcceptLoopAsync();
        }

        /// <summary>Answers the requests of one connection; returns when the stream ends.</summary>
        protected abstract Task ServeStreamAsync(NetworkStream stream, string peer);

        private async Task AcceptLoopAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[" + _name + "] accept failed: " + ex.Message);
                    continue;
                }
                client.NoDelay = true;
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            string peer = client.Client.RemoteEndPoint?.ToString();
            Log("connection from " + peer);
            try
            {
                using (client)
                {
                    await ServeStreamAsync(client.GetStream(), peer);
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            catch (ObjectDisposedException)
            {
            }
            Log("connection from " + peer + " closed");
        }

        protected static async Task<bool> ReadExactAsync(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = await stream.ReadAsync(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        protected static string Hex(byte[] data)
        {
            return data.Length <= 32 ? BitConverter.ToString(data) : BitConverter.ToString(data, 0, 32) + "...(" + data.Length + " bytes)";
        }

        protected void Log(string message)
        {
            if (_verbose)
            {
                Console.Error.WriteLine("[" + _name + "] " + message);
            }
        }
    }
}
