/*
 * Checks the two CRC routines against fixed inputs: the common "123456789" check string for both,
 * and a Modbus read request whose two CRC bytes are compared in the order a frame carries them.
 */
using System;
using System.Text;
using Common.Library.Calculations.Crc16;
using Common.Library.Calculations.Crc32;
using Xunit;

namespace IxvoNix.Tests.Common
{
    public class CrcTests
    {
        private static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

        [Fact]
        public void Crc16IsModbusCrcAppendedLowByteFirst()
        {
            // 0x4B37 is the usual check value of CRC-16/MODBUS for the nine-digit input.
            Assert.Equal(0x4B37, Crc16.Compute(Check));
            // As ModbusRtuProtocol.BuildFrame appends it to a read of ten registers.
            Assert.Equal(new byte[] { 0xC5, 0xCD }, BitConverter.GetBytes(Crc16.Compute(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A })));
        }

        [Fact]
        public void Crc32IsTheStandardFileChecksum()
        {
            Assert.Equal(0xCBF43926u, Crc32.Compute(Check));
        }
    }
}
