/*
 * Lays out one Modbus device's configuration as an ordered list of groups built from memory,
 * function, label and safety-module sectors, and uses that list to read, write and convert the
 * configuration. The constructor fills the inherited _dataGroups list once. An online read first
 * loads a structure-availability bitmap and the safety module identifiers. It then fetches each
 * group's sectors, zero-filling those whose structure bit is clear, and appends recorder and
 * safety module data from two helper fetchers. Write and offline calls instead add temporary REC
 * and FUN groups to _dataGroups, hand over to the base class, and take the groups out again, so
 * the shared list is longer while such a call runs.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionObjects;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies
{
    public class CZAZNTDataConstructionStrategy : DataConstructionStrategyBase, IDataConstructor
    {
        /// <summary>
        /// Kept equal to the nine entries in _recordersSectors, because it is added to the progress
        /// total for the recorder step; change both together.
        /// </summary>
        private const int RECORDERS_DATA_COUNT = 9;

        private const int IDE_PWR = 1;
        private const int IDE_MKM = 2;
        private const int IDE_485 = 5;
        private const int IDE_DSP = 0xb;//means Recorders
        private const int IDE_LCD = 0xf;

        /// <summary>
        /// Used only by the track sectors in CreateIoSectorsForCZAZNT: the 16 input tracks pair 0x9
        /// with address 0x7, and the 10 output tracks pair 0xa with 0x18.
        /// </summary>
        private const int IDE_EMBEDDED_INPUTS = 0x9;
        private const int IDE_EMBEDDED_OUTPUTS = 0xa;
        private const ushort EMBEDDED_INPUTS_ADDRESS = 0x7;
        private const ushort EMBEDDED_OUTPUTS_ADDRESS = 0x18;

        /// <summary>
        /// One global settings entry and eight per-recorder entries. The same array instance feeds
        /// _recordersFetcher for online reads and the temporary REC group for writes and offline
        /// use.
        /// </summary>
        private readonly FunctionSector[] _recordersSectors;
        private readonly CZAZNTRecordersFetcher _recordersFetcher;
        /// <summary>
        /// Supplies the safety module identifiers and data for the online read; the identifiers
        /// also size part of the progress total.
        /// </summary>
        private readonly CZAZNTSafetyModulesFetcher _safetyModulesFetcher;

        /// <summary>
        /// The constructor is parameterless, so JSON deserialization also runs this setup and ends
        /// up with the full sector layout.
        /// </summary>
        [JsonConstructor]
        public CZAZNTDataConstructionStrategy()
        {
            // Entry 0 differs from the rest by its second argument (4 instead of 117) and its
            // index 0; entries 1 to 8 differ from each other only by index and label.
            _recordersSectors =
            [
                new(60000, 4,   IDE_DSP, 6, 0, 0, $"Recorders global settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 1, 0, $"Recorder {1} settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 2, 0, $"Recorder {2} settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 3, 0, $"Recorder {3} settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 4, 0, $"Recorder {4} settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 5, 0, $"Recorder {5} settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 6, 0, $"Recorder {6} settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 7, 0, $"Recorder {7} settings", readOnly: false),
                new(60000, 117, IDE_DSP, 6, 8, 0, $"Recorder {8} settings", readOnly: false)
            ];
            // Because the fetcher is handed this same array, the recorder layout for reads and for
            // writes is defined in one place.
            var recorderSectors = _recordersSectors;
            _recordersFetcher = new(recorderSectors);
            _safetyModulesFetcher = new();

            // The online read walks these groups in this order and produces output in the same
            // order. A structureIndex n refers to bitmap element n-1: TMR uses 8, so element 7;
            // USER 1..12 use 17..28 and PRODUCENT 29; alarms use 593..600, generators 577..584 and
            // AUT modules 545..554 (0x221 + i). Plain MemorySector groups carry no index. Two
            // separate groups are both named "NMS".
            _dataGroups =
            [
                DataGroup.Create("ALT",
                    new MemorySector("ALT", 0x860, 0x860,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("CMP",
                    new MemorySector("CMP", 0x858, 0x85b,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("CODE",
                    new MemorySector("CODE 1", 0x0000, 0x0010,
                        new[] { ModbusAccess.ReadRegister }),
                    new MemorySector("CODE 2", 0x0011, 0x0011,
                        new[] { ModbusAccess.ReadRegister, ModbusAccess.WriteRegister })),

                DataGroup.Create("IDENT",
                    new MemorySector("Ident", 0x400, 0x41F,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("MODULE",
                    new MemorySector("Module", 0x0080, 0x017F,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("HWV",
                    new MemorySector("HWV", 0x440, 0x45F,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("SWV",
                    new MemorySector("SWV", 0x460, 0x49F,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("LED",
                    new MemorySector("LED", 0x85c, 0x85f,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("PLC",
                    new MemorySector("PLC", 0x840, 0x84f,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("SFT",
                    new MemorySector("SFT", 0x2810, 0x284f,
                        new[] { ModbusAccess.ReadRegister })),

                DataGroup.Create("LOC",
                    new FunctionSector(0xea60, 8, IDE_MKM, 0x0, 1, 0, "Localization", readOnly: false, supportsSets: false, structureIndex: 1)),

                DataGroup.Create("NMS",
                    new FunctionSector(0xea60, 0x36, IDE_LCD, 3, 0x00, 0, "Module names", readOnly: false, supportsSets: false, structureIndex: 7)),

                DataGroup.Create("NMS", Enumerable.Range(0, 12).Select(i =>
                    new FunctionSector(0xea60, 0x1a, IDE_MKM, 1, (ushort)(i), 0, $"USER {i + 1}", readOnly: false, supportsSets: false, structureIndex: (ushort)(17 + i))),
                            new FunctionSector(0xea60, 0x1a, IDE_MKM, 1, 12, 0, $"PRODUCENT", readOnly: false, supportsSets: false, structureIndex: 29)
                        ),
                    
                DataGroup.Create("DEV_LBL",
                    new LabelSector(0x2cf8, 0x0078, 0x0000, "Device texts")),

                DataGroup.Create("INP_LBL", CreateInternalInputsLabelsSectors()),
                    
                DataGroup.Create("OUT_LBL", CreateInternalOutputsLabelsSectors()),

                DataGroup.Create("LED_LBL", CreateLedsLabelsSectors()),

                DataGroup.Create("EVT_LBL", CreateConfigurableEventsLabelsSectors()),

                DataGroup.Create("REC_SIG_LBL", CreateRecorderSignalsLabelsSectors()),

                DataGroup.Create("TMR",
                    new FunctionSector(0xea60, 0x15, IDE_PWR, 0x1d, 3, 0, "Dedicated timers", readOnly: false, supportsSets: true, structureIndex: 8)),

                DataGroup.Create("ALR", Enumerable.Range(0,8).Select(i => new FunctionSector(0xea60, 0xe, IDE_MKM, 4, (ushort)(i), 0, $"Alarm {i+1}", readOnly: false, supportsSets: true, structureIndex: (ushort)(593 + i)))),

                DataGroup.Create("GEN", Enumerable.Range(0, 8).Select(i => new FunctionSector(0xea60, 3, IDE_PWR, 0x1a, (ushort)i, 0, $"Generator {i+1}", readOnly: false, supportsSets: true, structureIndex: (ushort)(577 + i)))),                   
                    
                DataGroup.Create("IO", CreateIoSectorsForCZAZNT()),

                DataGroup.Create("PARAM",
                    new FunctionSector(0xea60, 0x5b, IDE_MKM, 0, 2, 0, "Field parameters", readOnly: false, supportsSets: true, structureIndex: 2),
                    new FunctionSector(0xea60, 0x5c, IDE_MKM, 0, 3, 0, "Analog parameters", readOnly: false, supportsSets: true, structureIndex: 3)),

                DataGroup.Create("AUT", Enumerable.Range(0, 10).Select(i => new SafetyModuleConfigSector(0xea60, 0x2c, IDE_DSP, 0x07, (ushort)(i), 0, $"Automation config, Module {i}", 0x221 + i)))
            ];
        }

        /// <summary>
        /// Yields 64 event label sectors with codes 272 to 335 (272 + 63). Each uses 11512 (0x2CF8,
        /// the value DEV_LBL also uses) and 120, and labels count from 1.
        /// </summary>
        private IEnumerable<MemorySector> CreateConfigurableEventsLabelsSectors()
        {
            const int startCode = 272;
            const int c = 64;
            return Enumerable.Range(0, c).Select(x => new LabelSector(11512, 120, (ushort)(startCode + x), $"Configurable event header {x + 1}"));
        }

        /// <summary>
        /// Same pattern as the event labels, with 64 codes from 400 to 463.
        /// </summary>
        private IEnumerable<MemorySector> CreateRecorderSignalsLabelsSectors()
        {
            const int startCode = 400;
            const int c = 64;
            return Enumerable.Range(0, c).Select(x => new LabelSector(11512, 120, (ushort)(startCode + x), $"Recorder signal header {x + 1}"));
        }

        /// <summary>
        /// Three LED label sectors with codes 256, 257 and 258.
        /// </summary>
        private IEnumerable<MemorySector> CreateLedsLabelsSectors()
        {
            const int startCode = 256;
            const int c = 3;
            return Enumerable.Range(0, c).Select(x => new LabelSector(11512, 120, (ushort)(startCode + x), $"Leds headers {x + 1}"));
        }

        /// <summary>
        /// Two output track label sectors with codes 896 and 897.
        /// </summary>
        private IEnumerable<MemorySector> CreateInternalOutputsLabelsSectors()
        {
            const int startCode = 896;
            const int c = 2;
            return Enumerable.Range(0, c).Select(x => new LabelSector(11512, 120, (ushort)(startCode + x), $"Output tracks headers {x + 1}"));
        }

        /// <summary>
        /// Four input track label sectors with codes 624 to 627.
        /// </summary>
        private IEnumerable<MemorySector> CreateInternalInputsLabelsSectors()
        {
            const int startCode = 624;
            const int c = 4;
            return Enumerable.Range(0, c).Select(x => new LabelSector(11512, 120, (ushort)(startCode + x), $"Input tracks headers {x + 1}"));
        }

        /// <summary>
        /// Yields 31 sectors: 16 input tracks, 10 output tracks, 4 RS485 ports and one Ethernet
        /// sector. The tracks and ports carry structure index 0, so the bitmap never causes them to
        /// be zero-filled.
        /// </summary>
        private IEnumerable<MemorySector> CreateIoSectorsForCZAZNT()
        {
            for (ushort i = 0; i < 0x10; i++)
            {
                yield return new FunctionSector(10000, 4, IDE_EMBEDDED_INPUTS, EMBEDDED_INPUTS_ADDRESS, i, 0, $"IN, Track {i + 1}", readOnly: false, supportsSets: false, structureIndex: 0);
            }
            for (ushort i = 0; i < 0xa; i++)
            {
                yield return new FunctionSector(10000, 4, IDE_EMBEDDED_OUTPUTS, EMBEDDED_OUTPUTS_ADDRESS, i, 0, $"OUT, Track {i + 1}", readOnly: false, supportsSets: false, structureIndex: 0);
            }

            // Port indices run from 1 to 4, unlike the track loops, which start at 0, so each
            // label number equals its index.
            for (byte i = 0x1; i <= 0x4; i++)
            {
                yield return new FunctionSector(0x2710, 6, IDE_485, 0, i, 0, $"RS485, Port {i}", readOnly: false, supportsSets: false, structureIndex: 0);
            }

            // The only sector in this group with a non-zero structure index (4, bitmap element 3);
            // it is zero-filled when that bit is clear. 10000 and 0x2710 are the same value.
            yield return new FunctionSector(0x2710, 0x5a, 2, 0, 0, 0, "Ethernet", readOnly: false, supportsSets: false, structureIndex: 4);
        }

        /// <summary>
        /// Runs three stages in sequence, not in parallel: general groups, then recorders, then
        /// safety modules. If any stage returns null, the whole result is null, but only after all
        /// three stages have run.
        /// </summary>
        public override async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            // Both lookups come before the progress reset because the total depends on how many
            // safety modules are present.
            var safetyModulesIdentificators = await _safetyModulesFetcher.FetchSafetyModulesIdentificators(client, obj, setNum, ct);
            var structuresAvailability = await FetchStructuresAvailabilityArray(client, obj, setNum, ct);

            if (safetyModulesIdentificators == null || structuresAvailability == null)
                return null;

            // One progress unit per sector across all groups, matching the single Increment per
            // sector in ConstructCzazNTConfiguration.
            var generalSectorsCount = _dataGroups.Sum(x => x.MemorySectors.Count);
            // Only positive identifiers count, so identifiers {3, 0, 7} add 2 units.
            var additionalSectorsCount = safetyModulesIdentificators.Count(x => x > 0);
            var recordersSectorsCount = RECORDERS_DATA_COUNT;

            observer.ResetToConfig(generalSectorsCount + additionalSectorsCount + recordersSectorsCount);

            List<byte[]> configBasis = await ConstructCzazNTConfiguration(client, structuresAvailability, obj, observer, setNum, ct);
            List<byte[]> recordersBasis = await _recordersFetcher.FetchRecordersData(client, structuresAvailability, obj, observer, setNum, ct);
            List<byte[]> safetyModulesBasis = await _safetyModulesFetcher.FetchSafetyModulesData(client, safetyModulesIdentificators, observer, obj, setNum, ct);

            if (configBasis == null || safetyModulesBasis == null || recordersBasis == null)
                return null;

            // The output order is general groups first, then recorder data, then safety module
            // data.
            return IEnumerableExtensions.Concat(configBasis, recordersBasis, safetyModulesBasis).ToList();
        }

        /// <summary>
        /// Reads registers 0x2100 to 0x213F from set 0 whatever setNum is. It throws instead of
        /// returning null when the fetch fails.
        /// </summary>
        private async Task<bool[]> FetchStructuresAvailabilityArray(IModbusConfigurationFetcher client, ConfigurationObject obj, int setNum, CancellationToken ct)
        {
            var sector = new MemorySector("STR", 0x2100, 0x213f, new[] { ModbusAccess.ReadRegister });
            var blocks = await client.FetchSectorDataAsync(obj.Connection, sector, ct, 0)
                ?? throw new ArgumentException("Could not fetch neccessary data");

            // Joins the first two returned blocks, so the fetch must return at least two; any
            // further blocks are ignored.
            var bytes = new byte[blocks[0].Length + blocks[1].Length];
            Array.Copy(blocks[0], 0, bytes, 0, blocks[0].Length);
            Array.Copy(blocks[1], 0, bytes, blocks[0].Length, blocks[1].Length);

            // The bytes of each pair are swapped before being expanded to bits, so element k of
            // the result is the bit that IsSectorAvailableForDownload reads for structure index
            // k+1.
            return ModbusUtils.ReverseByPairs(bytes).SelectMany(val => val.GetBits()).ToArray();
        }

        /// <summary>
        /// REC and FUN are built fresh on each call. FUN holds 64 (0x40) safety config sectors with
        /// structure index 0, while the permanent AUT group has only 10.
        /// </summary>
        public override async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            var REC = DataGroup.Create("REC", _recordersSectors);
            var FUN = DataGroup.Create("FUN", Enumerable.Range(0, 0x40).Select(i => new SafetyModuleConfigSector(0xea60, 0x2c, IDE_DSP, 0x04, (ushort)(i), 0, $"Safety config, Module {i}", 0)));

            try
            {
                // Adding the groups at the end keeps the permanent groups ahead of them in the
                // order the base class walks.
                _dataGroups.Add(REC);
                _dataGroups.Add(FUN);
                return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
            }
            finally
            {
                // The finally block removes exactly these two instances even if the base call
                // throws or is cancelled, so later reads never see REC or FUN.
                _dataGroups.Remove(REC);
                _dataGroups.Remove(FUN);
            }
        }

        /// <summary>
        /// Offline read, using the same temporary REC/FUN add-and-remove pattern as the online
        /// write.
        /// </summary>
        public override List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client, ConfigurationObject obj)
        {
            var REC = DataGroup.Create("REC", _recordersSectors);
            var FUN = DataGroup.Create("FUN", Enumerable.Range(0, 0x40).Select(i => new SafetyModuleConfigSector(0xea60, 0x2c, IDE_DSP, 0x04, (ushort)(i), 0, $"Safety config, Module {i}", 0)));

            try
            {
                _dataGroups.Add(REC);
                _dataGroups.Add(FUN);
                return base.ConstructOfflineConfiguration(client, obj);
            }
            finally
            {
                _dataGroups.Remove(REC);
                _dataGroups.Remove(FUN);
            }
        }

        /// <summary>
        /// Offline write, with the same add-and-remove pattern; _dataGroups returns to its
        /// constructed contents after the call.
        /// </summary>
        public override bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client, ConfigurationObject obj)
        {
            var REC = DataGroup.Create("REC", _recordersSectors);
            var FUN = DataGroup.Create("FUN", Enumerable.Range(0, 0x40).Select(i => new SafetyModuleConfigSector(0xea60, 0x2c, IDE_DSP, 0x04, (ushort)(i), 0, $"Safety config, Module {i}", 0)));

            try
            {
                _dataGroups.Add(REC);
                _dataGroups.Add(FUN);
                return base.ConstructOfflineConfiguration(client, obj);
            }
            finally
            {
                _dataGroups.Remove(REC);
                _dataGroups.Remove(FUN);
            }
        }

        /// <summary>
        /// Builds one formatted block list per group, in _dataGroups order. One byte buffer is
        /// reused across groups and cleared at the start of each.
        /// </summary>
        private async Task<List<byte[]>> ConstructCzazNTConfiguration(IModbusConfigurationFetcher client, bool[] structuresAvailability, ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            var resultBasis = new List<byte[]>();
            var dataGroupDataBytes = new List<byte>(2048);

            foreach (var dataGroup in _dataGroups)
            {
                dataGroupDataBytes.Clear();

                foreach (var memorySector in dataGroup.MemorySectors)
                {
                    // Cancellation is checked before every sector, so a cancelled read stops
                    // between sector fetches rather than after a whole group.
                    ct.ThrowIfCancellationRequested();

                    // A true result means the device flagged the sector's structure as absent. The
                    // sector is then replaced by zeros of its normal size, so later offsets in the
                    // group stay the same.
                    if (IsSectorAvailableForDownload(structuresAvailability, memorySector))
                    {
                        dataGroupDataBytes.AddRange(CreateEmptyDataForSector(memorySector));
                    }
                    else
                    {
                        dataGroupDataBytes.AddRange(await FetchDataForSector(client, obj, setNum, memorySector, ct));
                    }

                    // Runs after each sector, so the next sector starts at a length divisible by
                    // 16. A 20-byte sector is followed by padding up to 32.
                    dataGroupDataBytes.MakeDividableBy(16);

                    observer.Increment(1);
                }

                // The conversion is applied to the whole group buffer once all its sectors have
                // been added.
                resultBasis.AddRange(dataGroupDataBytes.ToTalmerenFormat());
            }

            PrintDataGroupsContents(_dataGroups, resultBasis);

            return resultBasis;
        }

        /// <summary>
        /// Reads from the requested set and flattens the returned blocks into one byte list in
        /// block order. A null fetch raises ArgumentException.
        /// </summary>
        private static async Task<List<byte>> FetchDataForSector(IModbusConfigurationFetcher client, ConfigurationObject obj, int setNum, MemorySector sector, CancellationToken ct)
        {
            return (await client.FetchSectorDataAsync(obj.Connection, sector, ct, setNum) 
                ?? throw new ArgumentException("Could not fetch neccessary data"))
                    .SelectMany(x => x)
                        .ToList();
        }

        /// <summary>
        /// Two zero bytes per register: a sector of 4 registers gives 8 zeros.
        /// </summary>
        private static IEnumerable<byte> CreateEmptyDataForSector(MemorySector sector)
        {
            return Enumerable.Repeat((byte)0, sector.RegistersCount * 2);
        }

        /// <summary>
        /// True only if the sector implements IStructureIndex, its index is above 0, and bitmap
        /// element index-1 is false. For TMR (index 8), element 7 decides; sectors with index 0 or
        /// no index always return false and are fetched.
        /// </summary>
        private static bool IsSectorAvailableForDownload(bool[] structuresAvailability, MemorySector sector)
        {
            return sector is IStructureIndex section && section.StructureIndex > 0 && structuresAvailability[section.StructureIndex - 1] == false;
        }
    }
}
