using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.IOTasks;
using Xunit;

namespace IxvoNix.Tests.Device
{
    /// <summary>
    /// The failures the device jobs rest on: exception replies, silence, a device of another type.
    /// </summary>
    public class DeviceErrorTests
    {
        [Fact]
        public async Task ModbusExceptionRepliesFailTheSectorOrGiveEmptyData()
        {
            var connection = DeviceImages.Czaznt();
            Assert.True(await connection.Start());
            var fetcher = new ModbusDeviceConfigurationFetcher();

            // Exception 02 (no such register): retried, then no data at all.
            var outside = await fetcher.FetchSectorDataAsync(connection, new MemorySector("outside", 0x3000, 0x3001, ModbusAccess.ReadRegister), CancellationToken.None);
            // Exception 04 from a function window with no such page ("no data", 97-04): zeros.
            var missing = await fetcher.FetchSectorDataAsync(connection, new FunctionSector(0x2710, 6, 77, 0, 1, 0, "missing", readOnly: false, supportsSets: false, structureIndex: 0), CancellationToken.None);
            var reply = await connection.AdvancedExchangeRead(ModbusFrameFactory.Create(null, connection.DeviceInterfaceAddress, ModbusAccess.ReadRegister, readRegistryAddress: 0x3000, readRegistryCount: 1));

            Assert.Null(outside);
            Assert.Equal(new byte[12], Assert.Single(missing));
            Assert.Equal(RESPONSE_TYPE.ERROR_RETRY, reply.ResponseType);
        }

        [Fact]
        public async Task SilentDeviceTimesOut()
        {
            // A port nobody listens on does not open; a unit the stand-in does not answer stays
            // silent until the timeout, and discovery fails.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var nobody = DeviceImages.Connection(PROTOCOL_TYPE.MODBUS_TCP, closedPort, DeviceImages.CZAZNT);
            var silent = DeviceImages.Connection(PROTOCOL_TYPE.MODBUS_TCP, DeviceImages.CzazntModbusPort, DeviceImages.CZAZNT, address: 2, timeout: 50);

            Assert.False(await nobody.Start());
            Assert.True(await silent.Start());
            var clock = Stopwatch.StartNew();
            Assert.False(await Tasks.PingAsync(silent, CancellationToken.None));
            Assert.InRange(clock.ElapsedMilliseconds, 45, 5000);
            await Assert.ThrowsAnyAsync<Exception>(() => Tasks.FetchLogicalTreeAsync(silent, CancellationToken.None));
        }

        [Fact]
        public async Task DeviceOfAnotherTypeIsNotTaken()
        {
            // Asked as a CZAZ-NT, the ARN-T answers E0 ("declared value was not found").
            var asCzaznt = DeviceImages.Connection(PROTOCOL_TYPE.TALMEREN, DeviceImages.ArntTalmerenPort, DeviceImages.CZAZNT);
            Assert.True(await asCzaznt.Start());

            var reply = await asCzaznt.AdvancedExchangeRead(asCzaznt.CreateFrame(null, QUESTION_TYPE.SERIAL, 0), REQUEST_TYPE.WHO_IS);

            Assert.Equal(RESPONSE_TYPE.NO_RESPONSE, reply.ResponseType);
            Assert.Contains("E0", reply.Input);
            Assert.False(await Tasks.PingAsync(asCzaznt, CancellationToken.None));
            // Its tree fetcher refuses a device that is not what the connection names.
            var arnt = await DeviceImages.ConnectAsync<ARNT_MLG>(DeviceImages.Arnt());
            var czazntFetcher = ConfigurationObjectDatabase.GetDevicePrototype(DeviceImages.CZAZNT).TreeFetcherStrategy;
            await Assert.ThrowsAsync<NotSupportedException>(() => czazntFetcher.FetchLogicalTreeAsync(arnt.Connection, CancellationToken.None, null));
        }
    }
}
