/*
 * Builds the module tree of a CZAZNT device from Modbus reads. FetchLogicalTreeAsync looks up the
 * device, stores its set number, and reads module descriptions from two places: a field-parameters
 * sector that names the modules at fixed addresses 7 to 9, and a register area of 16-byte blocks
 * per address that names modules at addresses 8 to 23. Each known identificator becomes a module
 * model from ConfigurationObjectDatabase. The model receives status, versions, address and Modbus
 * strategies and is added as a child, before the device's status, order and connection are
 * applied. The shared _configurationFetcher performs every read, and the register pass also
 * refreshes the device's internal modules in place.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAN;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionObjects;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.StatusReporter;
using IxvoNix.Core.StatusReporter.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class CZAZNTLogicalTreeFetcherStrategy : ILogicalTreeFetcherStrategy
    {
        /// <summary>
        /// One fetcher instance serves the set-number read and both sector reads of a fetch.
        /// </summary>
        private readonly ModbusDeviceConfigurationFetcher _configurationFetcher 
            = new ModbusDeviceConfigurationFetcher();

        private const int IDE_MKM = 2;
        private const int MAN_IDENTIFICATOR = 13;

        public async Task<MLGBase> FetchLogicalTreeAsync(DeviceConnection conn,
            CancellationToken ct, IProgressReporter reporter)
        {
            // A null result also fails the type test below, so it throws NotSupportedException as
            // well.
            var device = ConfigurationObjectDatabase.GetDevice(conn.ResolvedID);

            if (!(device is CZAZNT_MLG czaznt))
            {
                throw new NotSupportedException($"Device with id {conn.ResolvedID}" +
                                                " is not supported in CZAZNTLogicalTreeFetcherStrategy");
            }

            // The fetched set number is one-based and stored zero-based.
            czaznt.Set = await _configurationFetcher.FetchSetNumberAsync(_configurationFetcher, conn) - 1;

            // The analog fetch throws ArgumentException when its sector cannot be read, so no
            // children are added in that case.
            var analogModules = await FetchInfoAboutAnalogModulesAsync(conn, czaznt, ct);
            // Besides returning the modules it finds, this call overwrites status and versions on
            // the device's InternalModules.
            var deviceModules = await FetchInfoAboutDeviceModulesAsync(conn, czaznt, ct);

            // Analog modules come first, so they are added before the modules found in the
            // register area.
            var allModules = analogModules
                .Concat(deviceModules)
                .ToArray();

            foreach (var module in allModules)
            {
                CZAZNTModuleBase concreteModule;
                // For example, an identificator of 0x05 selects the MKM model, and 0x0A selects a
                // SOLVATIX model with its high-break flag set.
                switch (module.Identificator)
                {
                    // Module identificators 0x0C and 13 (0x0D) both map to the MAN model. Unknown
                    // identificators are logged and skipped, so one bad slot does not fail the
                    // fetch.
                    case 0x03:
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_MWE_Model>();
                        break;

                    case 0x04:
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_SOLVATIX_Model>();
                        break;

                    case 0x05:
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_MKM_Model>();
                        break;

                    case 0x06:
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_MVA_Model>();
                        break;

                    case 0x07:
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_MAC_6_Model>();
                        break;

                    case 0x08:
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_MAC_7_Model>();
                        break;

                    case 0x0A:
                        concreteModule = GetSolvatixModuleWithHighbreakRelays();
                        break;

                    case 0x0C:
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_MAN_Model>();
                        break;

                    case MAN_IDENTIFICATOR: 
                        concreteModule = ConfigurationObjectDatabase.GetModule<CZAZNT_MAN_Model>();
                        break;

                    default:
                        // An identificator of 0x1A would be logged as "identificator = 26, 0x1A"
                        // and produce no child.
                        Reporter.LogError($"Unknown module in CZAZNTLogicalTreeFetcherStrategy, " +
                                      $"identificator = {module.Identificator}, 0x{module.Identificator:X2}");
                        continue;
                }

                // For the three analog modules only Address and Identificator are set, so these
                // fields carry whatever CZAZNTModuleInfoStruct defaults to.
                concreteModule.SoftwareVersion = module.SoftwareVersion;
                concreteModule.HardwareVersion = module.HardwareVersion;
                concreteModule.Status = module.Status;
                // Addresses produced here range from 7 to 23, so the cast to byte keeps their
                // value.
                concreteModule.Address = (byte)module.Address;
                // All modules here are read and written over Modbus through the Modbus fetcher and
                // writer.
                concreteModule.IsVirtual = true;
                concreteModule.IsModbusDevice = true;
                // Each module gets its own new fetcher and writer rather than the shared
                // _configurationFetcher.
                concreteModule.FetcherStrategy = new ModbusDeviceConfigurationFetcher();
                concreteModule.WriterStrategy = new ModbusDeviceConfigurationWriter();
                czaznt.AddChild(concreteModule);
            }

            // These run after the loop so they cover every child just added.
            czaznt.ReassignParentStatus();
            czaznt.RestoreOrder();
            czaznt.ChangeConnection(conn);

            reporter.ReportProgress(APPLICATION_STATUS.NORMAL, "Pobieranie struktury logicznej urządzenia zakończone");

            return czaznt;
        }

        private async Task<CZAZNTModuleInfoStruct[]> FetchInfoAboutAnalogModulesAsync(DeviceConnection conn,
            CZAZNT_MLG device, CancellationToken ct)
        {
            // Only this sector's data is read; the values passed to its constructor are used as
            // given.
            var analogModules = new FunctionSector(0xEA60, 0x5B, 2, 0, 2, 0, "Field parameters", false, true, 2);
            var fetchedSectorData = await _configurationFetcher.FetchSectorDataAsync(conn, analogModules, ct, 0);

            // Only element 0 of the result is read below, and it must hold at least 8 bytes for
            // offsets 2 to 7.
            if (fetchedSectorData == null)
                throw new ArgumentException("Could not fetch field parameters structure.");

            // Word 0 of the field parameters is not used. Words 1 to 3 identify the modules at
            // fixed addresses 7, 8 and 9.
            var solvatixIdentificator = fetchedSectorData[0].ToUInt16(2, Endianness.BigEndian);
            var mkdIdentificator = fetchedSectorData[0].ToUInt16(4, Endianness.BigEndian);
            var mvAdentificator = fetchedSectorData[0].ToUInt16(6, Endianness.BigEndian);

            var modules = new []
            {
                new CZAZNTModuleInfoStruct
                {
                    // No presence filter is applied here, unlike the register scan, so any
                    // identificator value goes to the switch, where unknown ones are logged and
                    // skipped.
                    Address = 7,
                    Identificator = solvatixIdentificator
                },
                new CZAZNTModuleInfoStruct
                {
                    Address = 8,
                    Identificator = mkdIdentificator
                },
                new CZAZNTModuleInfoStruct
                {
                    Address = 9,
                    Identificator = mvAdentificator
                }
            };

            return modules;
        }

        private async Task<CZAZNTModuleInfoStruct[]> FetchInfoAboutDeviceModulesAsync(DeviceConnection conn, 
            CZAZNT_MLG device, CancellationToken ct)
        {
            // Byte offsets in the scan below count from the first register of this sector.
            var modbusModules = new MemorySector("MOD", 0x0080, 0x017F, ModbusAccess.ReadRegister);
            var foundModules = new System.Collections.Generic.List<CZAZNTModuleInfoStruct>(16);
            var fetchedDeviceModulesData = await _configurationFetcher.FetchSectorDataAsync(conn, modbusModules, ct);

            // The returned blocks are flattened into one array, so a 16-byte module block can span
            // two blocks.
            byte[] modulesData = fetchedDeviceModulesData
                .SelectMany(x => x).ToArray();

            // Each module has a 16-byte block at 16 × address. Only addresses 8 to 23 are scanned,
            // for example address 8 at byte offset 128.
            for (int i = 8; i <= 23; i++)
            {
                int registerOffset = 16 * i;
                // For address 10 the block starts at byte 160: identifier at bytes 160–161, status
                // at 162–163, hardware version at 164–165 and the software date at 166–169. The
                // highest byte read, for address 23, is 377.
                var identifier = modulesData.ToUInt16(registerOffset, Endianness.BigEndian);

                // An identifier of 0 or 0xFF and above is treated as no module.
                if (identifier > 0 && identifier < 0xFF)
                {
                    foundModules.Add(new CZAZNTModuleInfoStruct
                    {
                        Address = i,
                        Identificator = identifier,
                        Status = modulesData.ToUInt16(registerOffset + 2, Endianness.BigEndian),
                        HardwareVersion = modulesData.ToUInt16(registerOffset + 4, Endianness.BigEndian),
                        SoftwareVersion = ParseSoftwareVersionData(modulesData, registerOffset)
                    });
                }
            }

            // Internal modules read status and versions from the same per-address blocks, at
            // offsets 2, 4 and 6 to 9.
            foreach (var module in device.InternalModules)
            {
                // Internal modules skip the identifier check, so their fields are overwritten from
                // their block whatever it holds.
                int registerOffset = 16 * module.Address;
                module.Status = modulesData.ToUInt16(registerOffset + 2, Endianness.BigEndian);
                module.SoftwareVersion = ParseSoftwareVersionData(modulesData, registerOffset);
                module.HardwareVersion = modulesData.ToUInt16(registerOffset + 4, Endianness.BigEndian);
            }

            return foundModules.ToArray();
        }

        /// <summary>
        /// moduleIndex is the byte offset of a module's block, not a module number. For example,
        /// bytes 6 to 9 of 0x03, 0x15, 0x20, 0x24 format as "15-03-2024", which parses to 15 March
        /// 2024. A byte such as 0x1A formats as "1A" and makes the parse fail.
        /// </summary>
        private static DateTime ParseSoftwareVersionData(byte[] modulesData, int moduleIndex)
        {
            // The version date is stored as hex-coded digits: byte 7 is the day, byte 6 the month,
            // and bytes 8 and 9 the big-endian year. If parsing fails the result stays
            // DateTime.MinValue.
            DateTime.TryParseExact(
                $"{modulesData[moduleIndex + 7]:X2}-{modulesData[moduleIndex + 6]:X2}-{(modulesData[moduleIndex + 8] << 8) | modulesData[moduleIndex + 9]:X4}",
                "dd-MM-yyyy",
                CultureInfo.CurrentCulture,
                DateTimeStyles.None,
                out DateTime result);
            return result;
        }

        /// <summary>
        /// Support for legacy modules without identification in CZAZNT
        /// </summary>
        private static CZAZNTModuleBase GetSolvatixModuleWithHighbreakRelays()
        {
            // Identificator 0x0A is an SOLVATIX module flagged as having high-break relays.
            var resultModule = ConfigurationObjectDatabase.GetModule<CZAZNT_SOLVATIX_Model>();
            // Apart from this flag, the result is the same model that identificator 0x04 yields.
            resultModule.HasHighbreaksRelays = true;
            return resultModule;
        }
    }
}
