// Stand-in for the device (stubs/Device): a TFTP server (RFC 1350) on 127.0.0.1 serving and storing files under a folder; not a real device.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IxvoNix.DeviceStub
{
    /// <summary>
    /// TFTP server shaped for the TALMEREN.Tftp client (TALMEREN.Tftp):
    /// - every reply goes out from the port the request came to (the client uses UdpClient.Connect
    ///   and would drop replies from a fresh transfer port), so there is one transfer at a time;
    ///   a new RRQ/WRQ replaces an unfinished one;
    /// - options (blksize, timeout, tsize) after the mode are ignored and no OACK is sent, so the
    ///   client gets DATA 1 (read) or ACK 0 (write) as the RFC 1350 answer;
    /// - every mode is treated as octet; blocks are 512 bytes; a DATA shorter than 512 bytes (also
    ///   an empty one) ends a transfer;
    /// - an upload is written to "name.part" and becomes the file only when its last (short or
    ///   empty) block arrives; an upload left unfinished (replaced by the next request or idle for
    ///   a few seconds) is dropped, as a device drops an incomplete program;
    /// - remote names map below the folder: /mt/plc/prg.bin -> folder/mt/plc/prg.bin (directories
    ///   are created on write; ".." is refused with error 2);
    /// - reading a missing file gives ERROR 1 "File not found"; there is no retransmission.
    /// </summary>
    internal sealed class TftpServer
    {
        private const int BlockSize = 512;
        private const int IdleMilliseconds = 5000;

        private const ushort OpRead = 1;
        private const ushort OpWrite = 2;
        private const ushort OpData = 3;
        private const ushort OpAck = 4;
        private const ushort OpError = 5;

        private readonly Socket _socket;
        private readonly string _root;
        private readonly bool _verbose;
        private Transfer _current;

        public TftpServer(string root, int port, bool verbose)
        {
            _root = Path.GetFullPath(root);
            _verbose = verbose;
            Directory.CreateDirectory(_root);
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
            _socket.ReceiveTimeout = 1000;
        }

        public int Port => ((IPEndPoint)_socket.LocalEndPoint).Port;

        public string Root => _root;

        public void Start()
        {
            var thread = new Thread(Run)
            {
                IsBackground = true,
                Name = "tftp"
            };
            thread.Start();
        }

        private void Run()
        {
            var buffer = new byte[65536];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = _socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    ExpireIdleTransfer();
                    continue;
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // Windows reports an ICMP "port unreachable" for an earlier send this way.
                    continue;
                }
                var packet = new byte[length];
                Array.Copy(buffer, packet, length);
                try
                {
                    Handle(packet, (IPEndPoint)from);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[tftp] " + from + ": " + ex.Message);
                    SendError((IPEndPoint)from, 0, ex.Message);
                    EndTransfer("failed");
                }
            }
        }

        private void Handle(byte[] packet, IPEndPoint from)
        {
            if (packet.Length < 2)
            {
                return;
            }
            ushort opcode = (ushort)((packet[0] << 8) | packet[1]);
            switch (opcode)
            {
                case OpRead:
                case OpWrite:
                    StartTransfer(opcode, packet, from);
                    break;
                case OpData:
                case OpAck:
                    if (_current == null || !_current.Peer.Equals(from) || packet.Length < 4)
                    {
                        SendError(from, 5, "Unknown transfer ID");
                        return;
                    }
                    _current.LastActivity = DateTime.UtcNow;
                    int block = (packet[2] << 8) | packet[3];
                    if (opcode == OpAck)
                    {
                        OnAck(block);
                    }
                    else
                    {
                        OnData(block, packet);
                    }
                    break;
                case OpError:
                    if (_current != null && _current.Peer.Equals(from))
                    {
                        EndTransfer("aborted by the client");
                    }
                    break;
                default:
                    SendError(from, 4, "Illegal TFTP operation");
                    break;
            }
        }

        private void StartTransfer(ushort opcode, byte[] packet, IPEndPoint from)
        {
            if (_current != null)
            {
                EndTransfer("replaced by a new request");
            }

            // [opcode][file name]0[mode]0 followed by options (name 0 value 0 ...), which are ignored.
            int nameEnd = Array.IndexOf(packet, (byte)0, 2);
            int modeEnd = nameEnd < 0 ? -1 : Array.IndexOf(packet, (byte)0, nameEnd + 1);
            if (nameEnd <= 2 || modeEnd < 0)
            {
                SendError(from, 4, "Illegal TFTP operation");
                return;
            }
            string name = Encoding.ASCII.GetString(packet, 2, nameEnd - 2);
            string path = MapPath(name);
            if (path == null)
            {
                SendError(from, 2, "Access violation");
                return;
            }

            if (opcode == OpRead)
            {
                if (!File.Exists(path))
                {
                    Console.Error.WriteLine("[tftp] RRQ " + name + ": file not found");
                    SendError(from, 1, "File not found");
                    return;
                }
                _current = new Transfer(from, name, path)
                {
                    Content = File.ReadAllBytes(path),
                    Block = 1
                };
                Log("RRQ " + name + " (" + _current.Content.Length + " bytes)");
                SendBlock();
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                _current = new Transfer(from, name, path)
                {
                    Output = new FileStream(path + ".part", FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete),
                    Block = 1
                };
                Log("WRQ " + name);
                SendAck(from, 0);
            }
        }

        private void OnAck(int block)
        {
            Transfer t = _current;
            if (t.Content == null || block != (t.Block & 0xFFFF))
            {
                // Not a download, or a duplicate/old ACK: nothing to do (no retransmission).
                return;
            }
            if (t.LastSent)
            {
                EndTransfer("sent");
                return;
            }
            t.Block++;
            SendBlock();
        }

        private void OnData(int block, byte[] packet)
        {
            Transfer t = _current;
            if (t.Output == null)
            {
                SendError(t.Peer, 4, "Illegal TFTP operation");
                return;
            }
            if (block == ((t.Block - 1) & 0xFFFF))
            {
                // Duplicate of the block just stored: acknowledge it again.
                SendAck(t.Peer, block);
                return;
            }
            if (block != (t.Block & 0xFFFF))
            {
                SendError(t.Peer, 0, "Unexpected block " + block + ", expected " + (t.Block & 0xFFFF));
                EndTransfer("failed");
                return;
            }
            int count = packet.Length - 4;
            t.Output.Write(packet, 4, count);
            t.Output.Flush();
            t.Bytes += count;
            SendAck(t.Peer, block);
            t.Block++;
            if (count < BlockSize)
            {
                t.Output.Dispose();
                File.Move(t.Path + ".part", t.Path, true);
                EndTransfer("stored");
            }
        }

        private void SendBlock()
        {
            Transfer t = _current;
            int offset = (t.Block - 1) * BlockSize;
            int count = Math.Max(0, Math.Min(BlockSize, t.Content.Length - offset));
            var packet = new byte[4 + count];
            packet[1] = (byte)OpData;
            packet[2] = (byte)(t.Block >> 8);
            packet[3] = (byte)t.Block;
            Array.Copy(t.Content, offset, packet, 4, count);
            t.LastSent = count < BlockSize;
            t.Bytes += count;
            _socket.SendTo(packet, t.Peer);
        }

        private void SendAck(IPEndPoint to, int block)
        {
            _socket.SendTo(new byte[] { 0, (byte)OpAck, (byte)(block >> 8), (byte)block }, to);
        }

        private void SendError(IPEndPoint to, int code, string message)
        {
            byte[] text = Encoding.ASCII.GetBytes(message);
            var packet = new byte[4 + text.Length + 1];
            packet[1] = (byte)OpError;
            packet[2] = (byte)(code >> 8);
            packet[3] = (byte)code;
            Array.Copy(text, 0, packet, 4, text.Length);
            try
            {
                _socket.SendTo(packet, to);
            }
            catch (SocketException)
            {
            }
        }

        private void ExpireIdleTransfer()
        {
            if (_current != null && (DateTime.UtcNow - _current.LastActivity).TotalMilliseconds > IdleMilliseconds)
            {
                EndTransfer("idle, closed");
            }
        }

        private void EndTransfer(string how)
        {
            Transfer t = _current;
            _current = null;
            if (t == null)
            {
                return;
            }
            t.Output?.Dispose();
            if (t.Output != null && File.Exists(t.Path + ".part"))
            {
                File.Delete(t.Path + ".part");
            }
            Console.Error.WriteLine("[tftp] " + (t.Content != null ? "RRQ " : "WRQ ") + t.Name + ": " + how + " (" + t.Bytes + " bytes)");
        }

        /// <summary>Maps a remote name to a path below the root; null when it would leave the root.</summary>
        private string MapPath(string name)
        {
            string relative = name.Replace('\\', '/').TrimStart('/');
            if (relative.Length == 0)
            {
                return null;
            }
            foreach (string part in relative.Split('/'))
            {
                if (part == "..")
                {
                    return null;
                }
            }
            string full = Path.GetFullPath(Path.Combine(_root, relative.Replace('/', Path.DirectorySeparatorChar)));
            string rootWithSeparator = _root.EndsWith(Path.DirectorySeparatorChar) ? _root : _root + Path.DirectorySeparatorChar;
            return full.StartsWith(rootWithSeparator, StringComparison.Ordinal) ? full : null;
        }

        private void Log(string message)
        {
            if (_verbose)
            {
                Console.Error.WriteLine("[tftp] " + message);
            }
        }

        private sealed class Transfer
        {
            public Transfer(IPEndPoint peer, string name, string path)
            {
                Peer = peer;
                Name = name;
                Path = path;
                LastActivity = DateTime.UtcNow;
            }

            public IPEndPoint Peer { get; }

            public string Name { get; }

            public string Path { get; }

            /// <summary>Download: the whole file. Null for an upload.</summary>
            public byte[] Content { get; set; }

            /// <summary>Upload: the file being written. Null for a download.</summary>
            public FileStream Output { get; set; }

            /// <summary>Download: block last sent. Upload: block expected next.</summary>
            public int Block { get; set; }

            public bool LastSent { get; set; }

            public long Bytes { get; set; }

            public DateTime LastActivity { get; set; }
        }
    }
}
