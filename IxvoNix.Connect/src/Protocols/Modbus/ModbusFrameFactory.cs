/*
 * Builds the Modbus request body, address byte first, which ModbusProtocol later prefixes with
 * five zeros and a length byte. A SERIAL question gets a fixed read request, other questions
 * become either a read of holding registers or a combined read and write, and every order type
 * yields null. Any other enum type throws ArgumentException.
 */
using IxvoNix.Connect.Protocols.Modbus;
using IxvoNix.Connect.Protocols.Modbus.Handlers;
using System;
using System.Linq;
using System.Text;

namespace IxvoNix.Connect.Protocols.Modbus
{
    public static class ModbusFrameFactory
    {
        /// <summary>
        /// Creates a question/order frame which can be passed to IProtocol
        /// </summary>
        /// <param name="data"></param>
        /// <param name="address"></param>
        /// <param name="commandType"></param>
        /// <param name="readRegistryAddress"></param>
        /// <param name="readRegistryCount"></param>
        /// <param name="writeRegistryAddress"></param>
        /// <param name="writeRegistryCount"></param>
        /// <returns>Frame to send to IProtocol</returns>
        public static byte[] Create(byte[] data, byte address, Enum commandType, int readRegistryAddress = 0x00, int readRegistryCount = 0x00, int writeRegistryAddress = 0x00, int writeRegistryCount = 0x00)
        {
            if (commandType.GetType() == typeof(QUESTIONTYPE))
            {
                // WHOIS has the same value as SERIAL, so it takes this branch too.
                if ((QUESTIONTYPE)commandType == QUESTIONTYPE.SERIAL)
                {
                    return WhoIsFrame(address);
                }
                else
                {
                    return ConfigurationAskFrame(address, readRegistryAddress, readRegistryCount, writeRegistryAddress, writeRegistryCount, data);
                }
            }
            else if (commandType.GetType() == typeof(ORDERTYPE))
            {
                switch ((ORDERTYPE)commandType)
                {
                    default:
                        return null;
                }
            }
            else
            {
                throw new ArgumentException("Unknown enum command type");
            }
        }

        private static byte[] WhoIsFrame(byte deviceAddress)
        {
            // Function 0x03 starting at register 0x0400 for 0x20 registers, each two-byte value
            // sent high byte first.
            return new byte[] { deviceAddress, (byte)ModbusAccess.ReadRegister, 0x04, 0x00, 0x00, 0x20 };
        }

        private static byte[] ConfigurationAskFrame(byte address, int registryAddress, int registryCount, int writeRegistryAddress, int writeRegistryCount, byte[] data = null)
        {
            // BitConverter gives the low byte first on little-endian hosts, so indexes 1 then 0
            // send the high byte first; 0x1234 becomes 34 12 and is written as 12 34. The short
            // cast keeps only the low 16 bits.
            byte[] addr = BitConverter.GetBytes((short)registryAddress);
            byte[] count = BitConverter.GetBytes((short)registryCount);
            // Only when both write arguments are zero is a plain read built; any nonzero write
            // address or count switches to function 0x17.
            if (writeRegistryAddress == 0x00 && writeRegistryCount == 0x00)
            {
                return new byte[] { address, (byte)ModbusAccess.ReadRegister, addr[1], addr[0], count[1], count[0] };
            }
            byte[] waddr = BitConverter.GetBytes((short)writeRegistryAddress);
            byte[] wcount = BitConverter.GetBytes((short)writeRegistryCount);
            // The byte count is followed by the data bytes, and null
            // data throws here.
            return new byte[] { address, (byte)ModbusAccess.ReadWriteRegister, addr[1], addr[0], count[1], count[0], waddr[1], waddr[0], wcount[1], wcount[0], Convert.ToByte(data.Length) }.Concat(data).ToArray();
        }
    }
}
