// Stand-in for the device (stubs/Device): a Modbus TCP server on 127.0.0.1 answering from DeviceMemory; not a real device.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IxvoNix.DeviceStub
{
    /// <summary>
    /// Modbus TCP server. Each request is MBAP (transaction id, protocol 0, length, unit id) + PDU;
    /// the reply echoes the transaction id and unit id, sets length = 1 + reply PDU length, and is
    /// written with a single send, because the client (ModbusTcpProtocol.ParseIn) takes the reply
    /// from a single Receive. Any number of connections, any number of requests per connection.
    /// Functions: 01 read coils, 03 read holding, 04 read input, 05 write single coil, 06 write
    /// single register, 10 write multiple registers, 17 read/write multiple registers, 2B/0E read
    /// device identification. Other functions get exception 01; bad quantities 03; addresses that
    /// are not in the memory 02; a window read whose selector picks no page 04 (DeviceMemory).
    /// </summary>
    internal sealed class ModbusServer : TcpServer
    {
        private const byte IllegalFunction = 0x01;
        private const byte IllegalDataAddress = 0x02;
        private const byte IllegalDataValue = 0x03;
        // 04 (server device failure) is what a window answers for a selector with no page; the
        // client reports it as "no data" (ModbusProtocol.ResolveResponseType).

        private readonly DeviceMemory _memory;

        public ModbusServer(DeviceMemory memory, int port, bool verbose) : base("modbus", port, verbose)
        {
            _memory = memory;
        }

        protected override async Task ServeStreamAsync(NetworkStream stream, string peer)
        {
            var header = new byte[7];
            while (true)
            {
                if (!await ReadExactAsync(stream, header))
                {
                    break;
                }
                int protocol = (header[2] << 8) | header[3];
                int length = (header[4] << 8) | header[5];
                if (length < 2 || length > 254)
                {
                    Console.Error.WriteLine("[modbus] " + peer + ": bad MBAP length " + length + ", closing");
                    break;
                }
                var pdu = new byte[length - 1];
                if (!await ReadExactAsync(stream, pdu))
                {
                    break;
                }
                byte unit = header[6];
                if (protocol != 0)
                {
                    Console.Error.WriteLine("[modbus] " + peer + ": protocol id " + protocol + " is not Modbus, ignored");
                    continue;
                }
                if (!_memory.AcceptsUnit(unit))
                {
                    Console.Error.WriteLine("[modbus] " + peer + ": request for unit " + unit + " ignored (device answers unit " + _memory.UnitId + ")");
                    continue;
                }

                byte[] reply;
                lock (_memory.Sync)
                {
                    reply = Execute(pdu);
                }

                var adu = new byte[7 + reply.Length];
                adu[0] = header[0];
                adu[1] = header[1];
                adu[4] = (byte)((reply.Length + 1) >> 8);
                adu[5] = (byte)(reply.Length + 1);
                adu[6] = unit;
                Array.Copy(reply, 0, adu, 7, reply.Length);
                Log("unit " + unit + " REQ " + Hex(pdu) + " RES " + Hex(reply));
                await stream.WriteAsync(adu, 0, adu.Length);
            }
        }

        /// <summary>Runs one request PDU against the memory and returns the reply PDU.</summary>
        private byte[] Execute(byte[] pdu)
        {
            byte function = pdu[0];
            switch (function)
            {
                case 0x01:
                    return ReadCoils(pdu);
                case 0x03:
                    return ReadRegisters(pdu, holding: true);
                case 0x04:
                    return ReadRegisters(pdu, holding: false);
                case 0x05:
                    return WriteSingleCoil(pdu);
                case 0x06:
                    return WriteSingleRegister(pdu);
                case 0x10:
                    return WriteMultipleRegisters(pdu);
                case 0x17:
                    return ReadWriteMultipleRegisters(pdu);
                case 0x2B:
                    return ReadDeviceIdentification(pdu);
                default:
                    return Exception(function, IllegalFunction);
            }
        }

        private byte[] ReadCoils(byte[] pdu)
        {
            if (pdu.Length != 5)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            int address = Word(pdu, 1);
            int count = Word(pdu, 3);
            if (count < 1 || count > 2000)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            if (!_memory.HasCoils(address, count))
            {
                return Exception(pdu[0], IllegalDataAddress);
            }
            int bytes = (count + 7) / 8;
            var reply = new byte[2 + bytes];
            reply[0] = pdu[0];
            reply[1] = (byte)bytes;
            for (int i = 0; i < count; i++)
            {
                if (_memory.GetCoil(address + i))
                {
                    reply[2 + i / 8] |= (byte)(1 << (i % 8));
                }
            }
            return reply;
        }

        private byte[] ReadRegisters(byte[] pdu, bool holding)
        {
            if (pdu.Length != 5)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            int address = Word(pdu, 1);
            int count = Word(pdu, 3);
            if (count < 1 || count > 125)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            var values = new ushort[count];
            if (holding)
            {
                byte error = _memory.ReadHolding(address, count, values);
                if (error != DeviceMemory.Ok)
                {
                    return Exception(pdu[0], error);
                }
            }
            else
            {
                if (!_memory.HasInput(address, count))
                {
                    return Exception(pdu[0], IllegalDataAddress);
                }
                for (int i = 0; i < count; i++)
                {
                    values[i] = _memory.GetInput(address + i);
                }
            }
            return RegistersReply(pdu[0], values);
        }

        private static byte[] RegistersReply(byte function, ushort[] values)
        {
            var reply = new byte[2 + values.Length * 2];
            reply[0] = function;
            reply[1] = (byte)(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                PutWord(reply, 2 + i * 2, values[i]);
            }
            return reply;
        }

        private byte[] WriteSingleCoil(byte[] pdu)
        {
            if (pdu.Length != 5)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            int address = Word(pdu, 1);
            int value = Word(pdu, 3);
            if (value != 0xFF00 && value != 0x0000)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            if (!_memory.HasCoils(address, 1))
            {
                return Exception(pdu[0], IllegalDataAddress);
            }
            _memory.SetCoil(address, value == 0xFF00);
            return (byte[])pdu.Clone();
        }

        private byte[] WriteSingleRegister(byte[] pdu)
        {
            if (pdu.Length != 5)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            byte error = _memory.WriteHolding(Word(pdu, 1), new[] { (ushort)Word(pdu, 3) });
            return error == DeviceMemory.Ok ? (byte[])pdu.Clone() : Exception(pdu[0], error);
        }

        private byte[] WriteMultipleRegisters(byte[] pdu)
        {
            if (pdu.Length < 6)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            int address = Word(pdu, 1);
            int count = Word(pdu, 3);
            int byteCount = pdu[5];
            if (count < 1 || count > 123 || byteCount != count * 2 || pdu.Length != 6 + byteCount)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            byte error = _memory.WriteHolding(address, Words(pdu, 6, count));
            return error == DeviceMemory.Ok ? new[] { pdu[0], pdu[1], pdu[2], pdu[3], pdu[4] } : Exception(pdu[0], error);
        }

        /// <summary>
        /// The write is done before the read, as the Modbus specification requires, so a write to
        /// a window's selector picks the page the read returns. Both ranges are checked first.
        /// </summary>
        private byte[] ReadWriteMultipleRegisters(byte[] pdu)
        {
            if (pdu.Length < 10)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            int readAddress = Word(pdu, 1);
            int readCount = Word(pdu, 3);
            int writeAddress = Word(pdu, 5);
            int writeCount = Word(pdu, 7);
            int byteCount = pdu[9];
            if (readCount < 1 || readCount > 125 || writeCount < 1 || writeCount > 121
                || byteCount != writeCount * 2 || pdu.Length != 10 + byteCount)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            if (!_memory.IsHoldingAddressable(readAddress, readCount) || !_memory.IsHoldingAddressable(writeAddress, writeCount))
            {
                return Exception(pdu[0], IllegalDataAddress);
            }
            _memory.WriteHolding(writeAddress, Words(pdu, 10, writeCount));
            var values = new ushort[readCount];
            byte error = _memory.ReadHolding(readAddress, readCount, values);
            return error == DeviceMemory.Ok ? RegistersReply(pdu[0], values) : Exception(pdu[0], error);
        }

        private static ushort[] Words(byte[] data, int offset, int count)
        {
            var values = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = (ushort)Word(data, offset + i * 2);
            }
            return values;
        }

        /// <summary>
        /// 2B/0E: request [2B, 0E, read device id code, object id]. Codes 1 (basic, objects 0..2),
        /// 2 (regular, 0..0x7F) and 3 (extended, 0..0xFF) stream the objects from the object id
        /// on (an unknown start id restarts at 0); code 4 returns that one object (exception 02 if
        /// it is missing). Reply [2B, 0E, code, conformity, more follows, next object id, number
        /// of objects, (id, length, bytes)...], split with more follows = FF when over 253 bytes.
        /// </summary>
        private byte[] ReadDeviceIdentification(byte[] pdu)
        {
            if (pdu.Length < 2 || pdu[1] != 0x0E)
            {
                return Exception(pdu[0], IllegalFunction);
            }
            if (pdu.Length != 4 || pdu[2] < 1 || pdu[2] > 4)
            {
                return Exception(pdu[0], IllegalDataValue);
            }
            byte code = pdu[2];
            int objectId = pdu[3];
            var objects = _memory.Identification;

            int maxId = -1;
            foreach (int id in objects.Keys)
            {
                maxId = Math.Max(maxId, id);
            }
            byte conformity = (byte)(maxId >= 0x80 ? 0x83 : maxId >= 0x03 ? 0x82 : 0x81);

            var body = new MemoryStream();
            byte moreFollows = 0;
            byte nextObjectId = 0;
            int count = 0;
            if (code == 4)
            {
                if (!objects.TryGetValue(objectId, out byte[] value))
                {
                    return Exception(pdu[0], IllegalDataAddress);
                }
                AppendObject(body, objectId, value);
                count = 1;
            }
            else
            {
                int last = code == 1 ? 0x02 : code == 2 ? 0x7F : 0xFF;
                if (objectId > last || !objects.ContainsKey(objectId))
                {
                    objectId = 0;
                }
                foreach (var item in objects)
                {
                    if (item.Key < objectId || item.Key > last)
                    {
                        continue;
                    }
                    if (7 + body.Length + 2 + item.Value.Length > 253)
                    {
                        moreFollows = 0xFF;
                        nextObjectId = (byte)item.Key;
                        break;
                    }
                    AppendObject(body, item.Key, item.Value);
                    count++;
                }
            }

            var reply = new MemoryStream();
            reply.Write(new byte[] { pdu[0], 0x0E, code, conformity, moreFollows, nextObjectId, (byte)count }, 0, 7);
            body.WriteTo(reply);
            return reply.ToArray();
        }

        private static void AppendObject(MemoryStream body, int id, byte[] value)
        {
            body.WriteByte((byte)id);
            body.WriteByte((byte)value.Length);
            body.Write(value, 0, value.Length);
        }

        private static byte[] Exception(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }

        private static int Word(byte[] data, int offset)
        {
            return (data[offset] << 8) | data[offset + 1];
        }

        private static void PutWord(byte[] data, int offset, ushort value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }
    }
}
