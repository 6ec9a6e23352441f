// Stand-in for the device (stubs/Device): a TALMEREN frame server over TCP on 127.0.0.1 answering from DeviceMemory; not a real device.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IxvoNix.DeviceStub
{
    /// <summary>
    /// TALMEREN over TCP, shaped for IxvoNix.Connect TALMERENProtocol (ParseIn reads byte by byte, so a reply
    /// may arrive in any number of pieces). A frame is 0x68 L L 0x68, L payload bytes, the payload
    /// byte sum mod 256, 0x16. Payload: deviceType, address, field, command, commandNumber,
    /// special, data. A reply echoes those six bytes and carries the data worked out from
    /// DeviceMemory as TalmerenMap describes: a page (questions), 22 x 0xD5 (orders, once applied;
    /// an area's "confirm" changes some)
    /// or 22 x 0xE0 ("declared value was not found": unknown command, page or unit). A malformed
    /// frame (bad length pair, checksum or end byte) gets no reply, as a device drops line noise.
    /// Any number of connections, any number of frames per connection.
    /// </summary>
    internal sealed class TalmerenServer : TcpServer
    {
        private const byte FrameStart = 0x68;
        private const byte End = 0x16;
        private const int ReplyDataBytes = 22;
        private const byte Confirmation = 0xD5;
        private const byte ValueNotFound = 0xE0;
        // Device type byte of a frame any unit answers: the scan's who-is question (ScanForDeviceTask.cs, Tasks.cs).
        private const byte AnyDeviceType = 0xFF;
        private const int SectorChunkBytes = 128;

        private readonly DeviceMemory _memory;
        private readonly TalmerenMap _map;

        public TalmerenServer(DeviceMemory memory, int port, bool verbose) : base("talmeren", port, verbose)
        {
            _memory = memory;
            _map = memory.Talmeren ?? throw new ArgumentException("the data file has no \"talmeren\" section");
        }

        protected override async Task ServeStreamAsync(NetworkStream stream, string peer)
        {
            var one = new byte[1];
            var head = new byte[3];
            while (true)
            {
                // Skip to a start byte, then expect L L 0x68.
                if (!await ReadExactAsync(stream, one))
                {
                    break;
                }
                if (one[0] != FrameStart)
                {
                    continue;
                }
                if (!await ReadExactAsync(stream, head))
                {
                    break;
                }
                if (head[0] != head[1] || head[2] != FrameStart)
                {
                    Console.Error.WriteLine("[talmeren] " + peer + ": bad frame head " + Hex(head) + ", ignored");
                    continue;
                }
                var payload = new byte[head[0]];
                var tail = new byte[2];
                if (!await ReadExactAsync(stream, payload) || !await ReadExactAsync(stream, tail))
                {
                    break;
                }
                if (tail[1] != End || tail[0] != Sum(payload))
                {
                    Console.Error.WriteLine("[talmeren] " + peer + ": bad checksum or end byte in " + Hex(payload) + ", ignored");
                    continue;
                }

                byte[] reply;
                lock (_memory.Sync)
                {
                    reply = Execute(payload);
                }
                if (reply == null)
                {
                    Log("REQ " + Hex(payload) + " not for this device, no reply");
                    continue;
                }
                Log("REQ " + Hex(payload) + " RES " + Hex(reply));
                byte[] frame = BuildFrame(reply);
                await stream.WriteAsync(frame, 0, frame.Length);
            }
        }

        /// <summary>Runs one request payload against the memory; returns the reply payload, or null for no reply.</summary>
        private byte[] Execute(byte[] request)
        {
            if (request.Length < 6)
            {
                return null;
            }
            int address = request[1];
            int field = request[2];
            int code = request[3];
            int command = request[4];
            if (_map.Address != null && _map.Address.Value != address)
            {
                return null;
            }
            // The device's world window (field 0) answers as the device.
            bool worldWindow = field == 0 && request[0] == _map.WorldWindow;
            if (_map.Units != null && !worldWindow && (!_map.Units.TryGetValue(field, out int type) || (type != request[0] && request[0] != AnyDeviceType)))
            {
                return Reply(request, Filled(ValueNotFound));
            }
            var data = new byte[request.Length - 6];
            Array.Copy(request, 6, data, 0, data.Length);

            if (_map.SectorSelect != null && _map.SectorSelect.Order == code && _map.SectorSelect.Serves(field, command))
            {
                // The sector number is a big-endian UInt32 at data bytes 1..4
                // (TALMERENRecorderController.CreateAskForSector).
                _memory.SelectedSector = data.Length >= 5 ? (data[1] << 24) | (data[2] << 16) | (data[3] << 8) | data[4] : 0;
                return Reply(request, Filled(Confirmation));
            }
            if (_map.SectorRead != null && _map.SectorRead.Question == code && _map.SectorRead.Serves(field, command))
            {
                if (command > DeviceMemory.SectorSize / SectorChunkBytes - 1)
                {
                    return Reply(request, Filled(ValueNotFound));
                }
                var chunk = new byte[1 + SectorChunkBytes];
                chunk[0] = (byte)command;
                Array.Copy(_memory.GetSector(_memory.SelectedSector), command * SectorChunkBytes, chunk, 1, SectorChunkBytes);
                return Reply(request, chunk);
            }

            bool ordered = false;
            byte[] confirmation = Filled(Confirmation);
            foreach (TalmerenMap.Area area in _map.Areas)
            {
                if (area.Order == code && area.Matches(field, command, out int page))
                {
                    if (!Apply(area, page, data))
                    {
                        return Reply(request, Filled(ValueNotFound));
                    }
                    ordered = true;
                    if (area.Confirm != null)
                    {
                        Array.Fill(confirmation, (byte)area.Confirm[2], area.Confirm[0], area.Confirm[1]);
                    }
                }
            }
            if (ordered)
            {
                return Reply(request, confirmation);
            }
            foreach (TalmerenMap.Area area in _map.Areas)
            {
                if (area.Question == code && area.Matches(field, command, out int page))
                {
                    var bytes = new byte[area.PageBytes];
                    if (!_memory.ReadBytes(area.Start + page * area.PageRegisters, area.PageBytes, bytes, 0))
                    {
                        return Reply(request, Filled(ValueNotFound));
                    }
                    return Reply(request, bytes);
                }
            }
            return Reply(request, Filled(ValueNotFound));
        }

        /// <summary>Applies an order's action to its page; false when the page's registers are missing.</summary>
        private bool Apply(TalmerenMap.Area area, int page, byte[] data)
        {
            int register = area.Start + page * area.PageRegisters;
            if (area.Count != null)
            {
                int at = area.Count.Value;
                var value = new byte[area.PageBytes];
                if (!_memory.ReadBytes(register, area.PageBytes, value, 0) || at + 1 >= area.PageBytes)
                {
                    return false;
                }
                int next = (((value[at] << 8) | value[at + 1]) + 1) & 0xFFFF;
                return _memory.WriteBytes(register, at, new[] { (byte)(next >> 8), (byte)next }, 0, 2);
            }
            if (area.Fill != null)
            {
                int to = area.Fill[0];
                int count = Math.Min(area.Fill[1], area.PageBytes - to);
                var fill = new byte[Math.Max(count, 0)];
                for (int i = 0; i < fill.Length; i++)
                {
                    fill[i] = (byte)area.Fill[2];
                }
                return _memory.WriteBytes(register, to, fill, 0, fill.Length);
            }
            int from = area.Copy[0];
            int target = area.Copy[1];
            int length = Math.Min(Math.Min(area.Copy[2], data.Length - from), area.PageBytes - target);
            return length <= 0 || _memory.WriteBytes(register, target, data, from, length);
        }

        private static byte[] Reply(byte[] request, byte[] data)
        {
            var reply = new byte[6 + data.Length];
            Array.Copy(request, 0, reply, 0, 6);
            Array.Copy(data, 0, reply, 6, data.Length);
            return reply;
        }

        private static byte[] Filled(byte value)
        {
            var data = new byte[ReplyDataBytes];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = value;
            }
            return data;
        }

        private static byte[] BuildFrame(byte[] payload)
        {
            var frame = new byte[payload.Length + 6];
            frame[0] = FrameStart;
            frame[1] = (byte)payload.Length;
            frame[2] = (byte)payload.Length;
            frame[3] = FrameStart;
            Array.Copy(payload, 0, frame, 4, payload.Length);
            frame[frame.Length - 2] = Sum(payload);
            frame[frame.Length - 1] = End;
            return frame;
        }

        private static byte Sum(byte[] payload)
        {
            byte sum = 0;
            foreach (byte b in payload)
            {
                sum += b;
            }
            return sum;
        }
    }
}
