/*
 * Exercises Modbus TCP through DirectConnection. A read request's byte layout is checked without
 * any network. The other tests each open their own link through OpenAsync to write registers and
 * read them back, and to read an address that draws an exception reply.
 */
using System.Threading.Tasks;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Connect.Server;
using Xunit;

namespace IxvoNix.Tests.Connect
{
    /// <summary>
    /// Modbus TCP through DirectConnection, as DeviceConnection opens it, to stubs/Device.
    /// </summary>
    public class ModbusTcpTests
    {
        private const byte UNIT = 1;

        /// <summary>
        /// Opens an Ethernet Modbus TCP link with a timeout of 100. The assert makes a failed open
        /// fail the calling test before any exchange is tried.
        /// </summary>
        private static async Task<DirectConnection> OpenAsync()
        {
            var connection = new DirectConnection();
            Assert.True(await connection.OpenAsync(new ConnectionRequest
            {
                Medium = MEDIUM_TYPE.ETHERNET,
                Protocol = PROTOCOL_TYPE.MODBUS_TCP,
                Address = DeviceStandIn.Address,
                Port = DeviceStandIn.ModbusPort,
                Timeout = 100
            }));
            return connection;
        }

        [Fact]
        public void ReadRequestIsBuiltBigEndian()
        {
            // A read passes no data. The frame holds the unit, function 3, the start address high
            // byte first (0x1234 gives 0x12, 0x34) and the register count, with no CRC.
            var frame = ModbusFrameFactory.Create(null, UNIT, ModbusAccess.ReadRegister, readRegistryAddress: 0x1234, readRegistryCount: 2);

            Assert.Equal(new byte[] { UNIT, 0x03, 0x12, 0x34, 0x00, 0x02 }, frame);
        }

        [Fact]
        public async Task WrittenRegistersAreReadBack()
        {
            var connection = await OpenAsync();
            var data = new byte[] { 0x12, 0x34, 0xAB, 0xCD };

            var write = await connection.ExchangeAsync(ModbusFrameFactory.Create(data, UNIT, ModbusAccess.WriteRegister, writeRegistryAddress: 1010, writeRegistryCount: 2), 5);
            // The read must come after the write, on the same address 1010 and count 2, so the
            // four bytes written come back as the two registers.
            var read = await connection.ExchangeAsync(ModbusFrameFactory.Create(null, UNIT, ModbusAccess.ReadRegister, readRegistryAddress: 1010, readRegistryCount: 2), 5);

            Assert.True(write.Success);
            Assert.Equal(RESPONSE_TYPE.RESPONSE_VALID, read.ResponseType);
            // The frame starts after the MBAP header's first five bytes: length, unit, function,
            // byte count, registers.
            Assert.Equal(new byte[] { 7, UNIT, 0x03, 4, 0x12, 0x34, 0xAB, 0xCD }, read.Frame);
        }

        [Fact]
        public async Task ExceptionReplyIsAFailureToRetry()
        {
            var connection = await OpenAsync();

            // Reading address 60000 draws an exception reply. ExchangeAsync turns it into a failed
            // result to retry, with the device's message in Input.
            var read = await connection.ExchangeAsync(ModbusFrameFactory.Create(null, UNIT, ModbusAccess.ReadRegister, readRegistryAddress: 60000, readRegistryCount: 1), 5);

            Assert.False(read.Success);
            Assert.Equal(RESPONSE_TYPE.ERROR_RETRY, read.ResponseType);
            Assert.Contains("Starting address", read.Input);
        }
    }
}
