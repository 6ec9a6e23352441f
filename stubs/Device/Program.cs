// Stand-in for the device (stubs/Device): a memory-backed Modbus TCP, TALMEREN and TFTP server on 127.0.0.1 for tests and tries; not a real device.
using System;
using System.Threading;

namespace IxvoNix.DeviceStub
{
    /// <summary>
    /// Usage:
    ///   dotnet run --project stubs/Device -- --modbus 5020 --memory stubs/Device/data/device.json
    ///       --tftp 6969 --files /tmp/device-files [--talmeren 5021] [--verbose]
    /// --modbus PORT   Modbus TCP port (0 = any free port); needs --memory FILE (see DeviceMemory).
    /// --talmeren PORT TALMEREN frames over TCP (0 = any free port); needs --memory FILE with a
    ///                 "talmeren" section (see TalmerenMap). Modbus and TALMEREN share one memory.
    /// --tftp PORT     TFTP port (0 = any free port); needs --files DIR (created if missing).
    /// --verbose       log every Modbus/TALMEREN request and reply and TFTP request to stderr.
    /// Any server may be left out, but not all. All listen on 127.0.0.1 only. When ready, one line
    /// goes to stdout: "listening modbus=127.0.0.1:5020 tftp=127.0.0.1:6969 talmeren=off" (a
    /// server that is off shows "off"; the actual port is shown when 0 was given). Runs until
    /// killed.
    /// Exit code 2 on bad arguments or a bad data file.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int? modbusPort = null;
            int? tftpPort = null;
            int? talmerenPort = null;
            string memoryPath = null;
            string filesPath = null;
            bool verbose = false;

            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--modbus":
                            modbusPort = ParsePort(Next(args, ref i));
                            break;
                        case "--talmeren":
                            talmerenPort = ParsePort(Next(args, ref i));
                            break;
                        case "--tftp":
                            tftpPort = ParsePort(Next(args, ref i));
                            break;
                        case "--memory":
                            memoryPath = Next(args, ref i);
                            break;
                        case "--files":
                            filesPath = Next(args, ref i);
                            break;
                        case "--verbose":
                            verbose = true;
                            break;
                        case "-h":
                        case "--help":
                            PrintUsage();
                            return 0;
                        default:
                            throw new ArgumentException("unknown option " + args[i]);
                    }
                }
                if (modbusPort == null && tftpPort == null && talmerenPort == null)
                {
                    throw new ArgumentException("give --modbus PORT, --talmeren PORT and/or --tftp PORT");
                }
                if ((modbusPort != null || talmerenPort != null) && memoryPath == null)
                {
                    throw new ArgumentException("--modbus and --talmeren need --memory FILE");
                }
                if (tftpPort != null && filesPath == null)
                {
                    throw new ArgumentException("--tftp needs --files DIR");
                }
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine("error: " + ex.Message);
                PrintUsage();
                return 2;
            }

            string modbusText = "off";
            string tftpText = "off";
            string talmerenText = "off";
            DeviceMemory memory = null;
            if (memoryPath != null)
            {
                try
                {
                    memory = DeviceMemory.Load(memoryPath);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("error: cannot load " + memoryPath + ": " + ex.Message);
                    return 2;
                }
                Console.Error.WriteLine("[memory] " + memoryPath + ": unit " + (memory.UnitId?.ToString() ?? "any")
                    + ", " + memory.HoldingCount + " holding, " + memory.WindowCount + " windows, " + memory.InputCount + " input, "
                    + memory.CoilCount + " coils, " + memory.Identification.Count + " identification objects, "
                    + memory.SectorCount + " sectors, " + (memory.Talmeren == null ? "no" : memory.Talmeren.Areas.Count.ToString()) + " TALMEREN areas");
            }
            if (modbusPort != null)
            {
                var modbus = new ModbusServer(memory, modbusPort.Value, verbose);
                modbus.Start();
                modbusText = "127.0.0.1:" + modbus.Port;
            }
            if (talmerenPort != null)
            {
                if (memory.Talmeren == null)
                {
                    Console.Error.WriteLine("error: --talmeren: " + memoryPath + " has no \"talmeren\" section");
                    return 2;
                }
                var talmeren = new TalmerenServer(memory, talmerenPort.Value, verbose);
                talmeren.Start();
                talmerenText = "127.0.0.1:" + talmeren.Port;
            }
            if (tftpPort != null)
            {
                var tftp = new TftpServer(filesPath, tftpPort.Value, verbose);
                tftp.Start();
                tftpText = "127.0.0.1:" + tftp.Port;
                Console.Error.WriteLine("[tftp] files under " + tftp.Root);
            }

            Console.Out.WriteLine("listening modbus=" + modbusText + " tftp=" + tftpText + " talmeren=" + talmerenText);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static string Next(string[] args, ref int i)
        {
            if (i + 1 >= args.Length)
            {
                throw new ArgumentException(args[i] + " needs a value");
            }
            i++;
            return args[i];
        }

        private static int ParsePort(string text)
        {
            if (int.TryParse(text, out int port) && port >= 0 && port <= 65535)
            {
                return port;
            }
            throw new ArgumentException("bad port " + text);
        }

        private static void PrintUsage()
        {
            Console.Error.WriteLine("usage: IxvoNix.DeviceStub [--modbus PORT] [--talmeren PORT] [--memory FILE] [--tftp PORT --files DIR] [--verbose]");
        }
    }
}
