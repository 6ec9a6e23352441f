using System;

namespace IxvoNix.Tests
{
    /// <summary>
    /// Where stubs/Device listens: 127.0.0.1 and the ports .ci/run exports (README's defaults
    /// otherwise).
    /// </summary>
    internal static class DeviceStandIn
    {
        public const string Address = "127.0.0.1";

        public static int ModbusPort => Port("IXVONIX_DEVICE_MODBUS_PORT", 5020);

        public static int TftpPort => Port("IXVONIX_DEVICE_TFTP_PORT", 6969);

        public static int Port(string variable, int fallback)
        {
            return int.TryParse(Environment.GetEnvironmentVariable(variable), out int port) ? port : fallback;
        }
    }
}
