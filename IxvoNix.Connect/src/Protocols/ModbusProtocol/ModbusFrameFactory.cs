/*
 * Builds Modbus request PDUs that start with the device address: address, function code, then
 * fields. There is no CRC or TCP header; the RTU and TCP protocol classes add those in BuildFrame.
 * Create picks a builder by the runtime enum type: QUESTION_TYPE requests become a device
 * identification request, and ModbusAccess values become read, read/write, single-coil or
 * multi-register writes. Each 16-bit field comes from BitConverter and is appended reversed, which
 * gives big-endian order on little-endian hosts. Unsupported enums or values throw
 * NotImplementedException.
 */
using System;
using Common.Library;
using IxvoNix.Connect.Enums;

namespace IxvoNix.Connect.Protocols.ModbusProtocol
{
    public static class ModbusFrameFactory
    {
        /// <summary>
        /// These are the two values the Modbus write-single-coil function accepts: FF 00 switches
        /// the coil on and 00 00 switches it off.
        /// </summary>
        private static readonly byte[] SetSingleCoilDataArray = { 0xFF, 0x00 };
        private static readonly byte[] UnsetSingleCoilDataArray = { 0x00, 0x00 };

        /// <summary>
        /// Each case reads only the parameters it needs, so ReadRegister ignores data. Addresses
        /// and counts are cast to ushort, so 65536 becomes 0.
        /// </summary>
        public static byte[] Create(byte[] data, byte address, Enum commandType, int readRegistryAddress = 0, int readRegistryCount = 0, int writeRegistryAddress = 0, int writeRegistryCount = 0)
        {
            switch (commandType)
            {
                case QUESTION_TYPE type:
                    switch (type)
                    {
                        case QUESTION_TYPE.PRESENCE:
                        case QUESTION_TYPE.SERIAL:
                            return WhoIsFrame(address);
                        default:
                            throw new NotImplementedException();
                    }
                case ModbusAccess access:
                    switch (access)
                    {
                        case ModbusAccess.ReadRegister:
                            return CreateRead(null, address, readRegistryAddress, readRegistryCount);
                        case ModbusAccess.ReadWriteRegister:
                            return CreateReadWrite(data, address, readRegistryAddress, readRegistryCount,
                                writeRegistryAddress, writeRegistryCount);
                        case ModbusAccess.WriteSingleCoil:
                            return CreateSingleWrite(data, address, writeRegistryAddress);
                        case ModbusAccess.WriteRegister:
                            return CreateWrite(data, address, writeRegistryAddress, writeRegistryCount);
                        default:
                            throw new NotImplementedException();
                    }
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Example: address 1, register 0x0010, count 2 and 4 data bytes give 01 10 00 10 00 02 04
        /// followed by the data. The byte count is data.Length, and Convert.ToByte throws
        /// OverflowException above 255.
        /// </summary>
        private static byte[] CreateWrite(byte[] data, byte address, int writeRegistryAddress, int writeRegistryCount)
        {
            var writeRegAddB = BitConverter.GetBytes((ushort) writeRegistryAddress);
            var writeRegCountB = BitConverter.GetBytes((ushort) writeRegistryCount);

            var frame = new ArrayBuilder<byte>();
            frame.Append(address);
            frame.Append(0x10);
            frame.AppendReverse(writeRegAddB);
            frame.AppendReverse(writeRegCountB);
            frame.Append(Convert.ToByte(data.Length));
            frame.Append(data);
            return frame.GetArray();
        }

        /// <summary>
        /// Data is copied unchanged after the coil address, so it should be the two-byte coil value
        /// such as FF 00.
        /// </summary>
        private static byte[] CreateSingleWrite(byte[] data, byte address, int writeRegistryAddress)
        {
            var writeRegAddB = BitConverter.GetBytes((ushort) writeRegistryAddress);

            var frame = new ArrayBuilder<byte>();
            frame.Append(address);
            frame.Append(0x05);
            frame.AppendReverse(writeRegAddB);
            frame.Append(data);
            return frame.GetArray();
        }

        /// <summary>
        /// Example: setState true, device 1, bit 5 gives 01 05 00 05 FF 00.
        /// </summary>
        public static byte[] CreateWriteSingleCoil(bool setState, byte deviceAddress, int bitAddress)
        {
            var writeRegAddB = BitConverter.GetBytes((ushort) bitAddress);

            var frame = new ArrayBuilder<byte>();
            frame.Append(deviceAddress);
            frame.Append(0x05);
            frame.AppendReverse(writeRegAddB);
            frame.Append(setState ? SetSingleCoilDataArray : UnsetSingleCoilDataArray);
            return frame.GetArray();
        }

        /// <summary>
        /// Example: address 1, register 0x006B, count 3 gives 01 03 00 6B 00 03.
        /// </summary>
        private static byte[] CreateRead(byte[] data, byte address, int readRegistryAddress, int readRegistryCount)
        {
            var readRegAddB = BitConverter.GetBytes((ushort) readRegistryAddress);
            var readRegCountB = BitConverter.GetBytes((ushort) readRegistryCount);

            var frame = new ArrayBuilder<byte>();
            frame.Append(address);
            frame.Append(0x03);
            frame.AppendReverse(readRegAddB);
            frame.AppendReverse(readRegCountB);

            return frame.GetArray();
        }

        /// <summary>
        /// The read range comes before the write range. The byte count is taken from data.Length
        /// and not from writeRegistryCount, so the caller keeps them matched at two bytes per
        /// register. A null data throws.
        /// </summary>
        public static byte[] CreateReadWrite(byte[] data, byte address, int readRegistryAddress, int readRegistryCount,
            int writeRegistryAddress, int writeRegistryCount)
        {
            var readRegAddB = BitConverter.GetBytes((ushort) readRegistryAddress);
            var readRegCountB = BitConverter.GetBytes((ushort) readRegistryCount);
            var writeRegAddB = BitConverter.GetBytes((ushort) writeRegistryAddress);
            var writeRegCountB = BitConverter.GetBytes((ushort) writeRegistryCount);

            var builder = new ArrayBuilder<byte>();

            builder.Append(address);
            builder.Append(0x17);
            builder.AppendReverse(readRegAddB);
            builder.AppendReverse(readRegCountB);
            builder.AppendReverse(writeRegAddB);
            builder.AppendReverse(writeRegCountB);
            builder.Append(Convert.ToByte(data.Length));
            builder.Append(data);

            return builder.GetArray();
        }

        /// <summary>
        /// 0x2B equals DEVICE_IDENTIFICATION_FUNCTION, which ModbusRtuProtocol.ParseIn reads with
        /// its own length rules.
        /// </summary>
        private static byte[] WhoIsFrame(byte address)
        {
            var builder = new ArrayBuilder<byte>();
            builder.Append(address);
            builder.Append(0x2B);
            builder.Append(0x0E);
            builder.Append(0x01);
            builder.Append(0x00);
            return builder.GetArray();
        }
    }
}
