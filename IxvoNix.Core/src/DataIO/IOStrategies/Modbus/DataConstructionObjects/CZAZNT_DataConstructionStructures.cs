/*
 * Fetches raw Modbus bytes for recorders and safety modules of one setting set through an
 * IModbusConfigurationFetcher. CZAZNTRecordersFetcher always reads its first sector. It reads each
 * later sector only when its availability flag is set, and puts zeros in place of a skipped one,
 * so the byte stream keeps its shape. CZAZNTSafetyModulesFetcher works in two steps.
 * FetchSafetyModulesIdentificators yields one identifier byte per module. FetchSafetyModulesData
 * then takes that array and, for each module in turn, either fetches its data or builds a fresh
 * basis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionObjects
{
    public struct CZAZNTModuleInfoStruct
    {
        public int Identificator { get; set; }
        public ushort Status { get; set; }
        public int Address { get; set; }
        public int HardwareVersion { get; set; }
        public DateTime SoftwareVersion { get; set; }
    }

    public class CZAZNTRecordersFetcher
    {
        /// <summary>
        /// Sector i (counting from 1) reads its flag at index FIRST_RECORDER_STRUCTURE_INDEX - 1 +
        /// (i - 1), so sector 1 uses index 584 and sector 3 uses 586. structuresAvailability must
        /// reach index 583 plus the last sector index.
        /// </summary>
        private const int FIRST_RECORDER_STRUCTURE_INDEX = 585;
        private readonly MemorySector[] _recordersSectors;
        public CZAZNTRecordersFetcher(MemorySector[] recordersSectors)
        {
            _recordersSectors = recordersSectors;
        }
        public async System.Threading.Tasks.Task<List<byte[]>> FetchRecordersData(IModbusConfigurationFetcher client, bool[] structuresAvailability, ConfigurationObject obj, IProgressObserver observer, int setNum, System.Threading.CancellationToken ct)
        {
            var recordersBytes = new List<byte>(2048);

            // Sector 0 is fetched without setNum, and only its first returned array is kept. Every
            // later sector is fetched with setNum, and all its arrays are flattened.
            var fetchedData = await client.FetchSectorDataAsync(obj.Connection, _recordersSectors[0], ct);
            recordersBytes.AddRange(fetchedData[0]);

            recordersBytes.MakeDividableBy((byte)16);

            // Size of the zero block for a skipped sector, taken from sector 1's byte count and
            // raised by the remainder to the next 16-byte step: 30 registers give 60 bytes, 60 %
            // 16 = 12, so 60 + 4 = 64. The array needs at least two sectors, or the [1] index
            // throws.
            int localRecorderSettingsByteCount = _recordersSectors[1].RegistersCount * 2 + (16 - _recordersSectors[1].RegistersCount * 2 % 16);

            for (int i = 1; i < _recordersSectors.Length; i++)
            {
                if (structuresAvailability[FIRST_RECORDER_STRUCTURE_INDEX - 1 + (i - 1)])
                {
                    fetchedData = await client.FetchSectorDataAsync(obj.Connection, _recordersSectors[i], ct, setNum);

                    recordersBytes.AddRange(fetchedData.SelectMany(x => x));
                    recordersBytes.MakeDividableBy((byte)16);
                }
                else
                {
                    // Every skipped sector gets the same zero block sized from sector 1, whichever
                    // sector it is.
                    recordersBytes.AddRange(Enumerable.Repeat((byte)0x00, localRecorderSettingsByteCount));
                    recordersBytes.MakeDividableBy((byte)16);
                }
            }

            return ModbusUtils.ToTalmerenFormat(recordersBytes, 22);
        }
    }

    public class CZAZNTSafetyModulesFetcher
    {
        private const int NUMBER_OF_ALL_SAFETY_MODULES = 64;
        private const int SINGLE_SAFETY_MODULE_DATA_LINES_COUNT = 6;
        private const int IDE_DSP = 11;

        public async System.Threading.Tasks.Task<byte[]> FetchSafetyModulesIdentificators(IModbusConfigurationFetcher client, ConfigurationObject obj, int setNum, System.Threading.CancellationToken ct)
        {
            // Each set owns 64 consecutive registers: setNum 2 gives start 10384 and end 10447.
            var start = 10256 + NUMBER_OF_ALL_SAFETY_MODULES * setNum;
            MemorySector safetyModulesListSector = new MemorySector
            ("SFT_LIST",
                (ushort)start,
                (ushort)(start + NUMBER_OF_ALL_SAFETY_MODULES - 1),
                IxvoNix.Connect.Protocols.ModbusProtocol.ModbusAccess.ReadRegister);
            var safetyModulesList = await client.FetchSectorDataAsync(obj.Connection, safetyModulesListSector, ct, setNum);

            // An empty reply becomes 128 zero bytes, which extraction turns into 64 zero
            // identifiers, so every module later takes the fresh-basis branch.
            if (safetyModulesList.Count == 0)
            {
                return ExtractIdentifiersFromRawData(new List<byte[]> { Enumerable.Repeat((byte)0x00, safetyModulesListSector.RegistersCount * 2).ToArray() });
            }

            return ExtractIdentifiersFromRawData(safetyModulesList);
        }

        public async System.Threading.Tasks.Task<List<byte[]>> FetchSafetyModulesData(IModbusConfigurationFetcher client, byte[] safetyModulesIdentificators, IProgressObserver observer, ConfigurationObject obj, int setNum, System.Threading.CancellationToken ct)
        {
            var safetyModulesData = new List<byte[]>(NUMBER_OF_ALL_SAFETY_MODULES * SINGLE_SAFETY_MODULE_DATA_LINES_COUNT);

            List<byte[]> fetchedData;

            // A non-zero identifier triggers a fetch addressed with the module position i; a zero
            // identifier takes SafetyModuleBase.CreateNewBasis. The observer advances once per
            // module on either branch.
            for (byte i = 0; i < safetyModulesIdentificators.Length; i++)
            {
                if (safetyModulesIdentificators[i] > 0)
                {
                    var ioDataSector = new FunctionSector(60000, 44, IDE_DSP, (byte)4, i, 0, $"Safety config, Module {i}");
                    fetchedData = await client.FetchSectorDataAsync(obj.Connection, ioDataSector, ct, setNum);

                    // A null fetch ends the whole method with null, and the data already gathered
                    // for earlier modules is dropped.
                    if (fetchedData == null)
                    {
                        return null;
                    }
                    foreach (var line in fetchedData)
                    {
                        safetyModulesData.AddRange(ModbusUtils.ToTalmerenFormat(line, 22));
                    }
                }
                else
                {
                    safetyModulesData.AddRange(SafetyModuleBase.CreateNewBasis());
                }
                observer.Increment(1);
            }

            return safetyModulesData;
        }

        private static byte[] ExtractIdentifiersFromRawData(List<byte[]> safetyModulesList)
        {
            // Keeps the odd-indexed bytes of the flattened list, the second byte of each register:
            // bytes 00 05 00 07 yield identifiers 05 and 07. The index runs across array
            // boundaries, so an array of odd length shifts the pairing of every array after it.
            return safetyModulesList.SelectMany(x => x).Where((value, index) => index % 2 == 1).ToArray();
        }

        private static bool[] ExtractFlagsFromRawData(byte[] sectorsAvailabilityRemapped)
        {
            // Concatenates, in byte order, the result of BitUtils.GetBits for each byte into one
            // flag array.
            return sectorsAvailabilityRemapped.SelectMany(x => BitUtils.GetBits(x)).ToArray();
        }

        private static byte[] RemapSectorsAvailability(List<byte[]> sectorsAvailabilityFromDsp)
        {
            // Swaps the two bytes of each of the first four pairs of the first array, so positions
            // 0,1,2,3 come out as 1,0,3,2. That array needs at least eight bytes.
            return new byte[]
            {
                sectorsAvailabilityFromDsp[0][1],
                sectorsAvailabilityFromDsp[0][0],
                sectorsAvailabilityFromDsp[0][3],
                sectorsAvailabilityFromDsp[0][2],
                sectorsAvailabilityFromDsp[0][5],
                sectorsAvailabilityFromDsp[0][4],
                sectorsAvailabilityFromDsp[0][7],
                sectorsAvailabilityFromDsp[0][6],
            };
        }
    }
}
