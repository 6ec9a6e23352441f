using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Connect.Structs;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.Core.DataIO.Progress;
using Xunit;

namespace IxvoNix.Tests.Device
{
    /// <summary>
    /// The stand-ins .ci/run starts with the device images: stubs/Device/data/czaznt.json (Modbus
    /// TCP, unit 248), arnt.json, ats3.json and zsz.json (TALMEREN, interface address 1, and Modbus over the
    /// same memory), and mwe.json (a lone MWE over TALMEREN, interface address 1).
    /// Connections are made as the connection provider makes them, then go through Core's tasks.
    /// </summary>
    internal static class DeviceImages
    {
        public const byte CZAZNT = 11;
        public const byte ARNT = 31;
        public const byte ZSZ = 33;
        public const byte ATS3 = 54;

        static DeviceImages()
        {
            // What EditorViewModel does at start: the database (made from Data/*.sql) and the
            // device catalogue.
            IxvoNixDatabaseConnection.Open();
            ConfigurationObjectDatabase.Load();
        }

        public static int CzazntModbusPort => DeviceStandIn.Port("IXVONIX_CZAZNT_MODBUS_PORT", 5022);

        public static int ArntTalmerenPort => DeviceStandIn.Port("IXVONIX_DEVICE_TALMEREN_PORT", 5021);

        public static int ArntModbusPort => DeviceStandIn.Port("IXVONIX_ARNT_MODBUS_PORT", 5023);

        /// <summary>
        /// A second ARN-T for the view models' tests (their background polling keeps its own link).
        /// </summary>
        public static int ViewModelsArntTalmerenPort => DeviceStandIn.Port("IXVONIX_VM_ARNT_TALMEREN_PORT", 5024);

        public static int ViewModelsArntModbusPort => DeviceStandIn.Port("IXVONIX_VM_ARNT_MODBUS_PORT", 5025);

        /// <summary>
        /// The CZAZ-SZ of stubs/Device/data/zsz.json, over TALMEREN and Modbus on the same memory.
        /// </summary>
        public static int ZszTalmerenPort => DeviceStandIn.Port("IXVONIX_ZSZ_TALMEREN_PORT", 5026);

        public static int ZszModbusPort => DeviceStandIn.Port("IXVONIX_ZSZ_MODBUS_PORT", 5027);

        /// <summary>
        /// An ATS-3 (ats3.json), for the service window's device test.
        /// </summary>
        public static int Ats3TalmerenPort => DeviceStandIn.Port("IXVONIX_ATS3_TALMEREN_PORT", 5028);

        public static int Ats3ModbusPort => DeviceStandIn.Port("IXVONIX_ATS3_MODBUS_PORT", 5029);

        /// <summary>
        /// A lone MWE attached directly (mwe.json), for the service window's module connection.
        /// </summary>
        public static int MweTalmerenPort => DeviceStandIn.Port("IXVONIX_MWE_TALMEREN_PORT", 5030);

        public static DeviceConnection Connection(PROTOCOL_TYPE protocol, int port, byte deviceType, byte address = 1, int timeout = 200)
        {
            var info = new EthernetConnectionInfo { Medium = MEDIUM_TYPE.ETHERNET, Protocol = protocol, Address = DeviceStandIn.Address, Port = port, Timeout = timeout };
            return new DeviceConnection(info) { DeviceInterfaceAddress = address, DeviceTypeID = deviceType };
        }

        public static DeviceConnection Czaznt() => Connection(PROTOCOL_TYPE.MODBUS_TCP, CzazntModbusPort, CZAZNT, 248);

        public static DeviceConnection Arnt() => Connection(PROTOCOL_TYPE.TALMEREN, ArntTalmerenPort, ARNT);

        public static DeviceConnection Ats3() => Connection(PROTOCOL_TYPE.TALMEREN, Ats3TalmerenPort, ATS3);

        public static DeviceConnection ViewModelsArnt() => Connection(PROTOCOL_TYPE.TALMEREN, ViewModelsArntTalmerenPort, ARNT);

        public static DeviceConnection Zsz() => Connection(PROTOCOL_TYPE.TALMEREN, ZszTalmerenPort, ZSZ);

        /// <summary>
        /// ConnectionControlViewModel and DeviceConnector: start, ping, fetch the logical tree.
        /// </summary>
        public static async Task<T> ConnectAsync<T>(DeviceConnection connection) where T : MLGBase
        {
            Assert.True(await connection.IsConnected() || await connection.Start());
            Assert.True(await Tasks.PingAsync(connection, CancellationToken.None));
            return Assert.IsType<T>(await Tasks.FetchLogicalTreeAsync(connection, CancellationToken.None));
        }

        /// <summary>
        /// ConfigurationIOViewModel: the device's configuration, then each module's.
        /// </summary>
        public static async Task<T> FetchAsync<T>(DeviceConnection connection) where T : MLGBase
        {
            var device = await ConnectAsync<T>(connection);
            foreach (var target in device.Children.With(device))
            {
                await Tasks.FetchConfiguration(target, new ProgressObserver(), CancellationToken.None);
                Assert.Equal(DEVICE_STATE.IN_SYNC, target.State);
            }
            return device;
        }

        /// <summary>
        /// One holding register of a stand-in's memory, over Modbus.
        /// </summary>
        public static async Task<int> RegisterAsync(int port, int address)
        {
            var connection = Connection(PROTOCOL_TYPE.MODBUS_TCP, port, 0);
            Assert.True(await connection.Start());
            byte[] frame = await connection.ExchangeReadAsync(ModbusFrameFactory.Create(null, 1, ModbusAccess.ReadRegister, address, 1));
            await connection.Close();
            // Length, unit, function, byte count, then the register high byte first.
            return frame[4] << 8 | frame[5];
        }
    }
}
