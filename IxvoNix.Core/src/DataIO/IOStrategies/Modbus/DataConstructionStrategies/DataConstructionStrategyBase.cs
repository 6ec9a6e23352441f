/*
 * Maps the DataGroups of Modbus memory sectors onto Basis, a flat list of 22-byte records, each
 * carrying 16 data bytes at offsets 1 to 16. Reading, online or offline, pads each sector's bytes
 * to a multiple of 16 and wraps every 16-byte half-page in a record. Writing walks the same groups
 * and sectors in the same order. GetSectorBasis uses a running half-page index to cut each
 * sector's slice out of obj.Translate() and obj.Basis. The online writer sends only changed
 * sectors, or every sector when connected, and InsertSectorBasis copies each written sector back
 * into Basis. Subclasses must fill _dataGroups before calling these methods, and record positions
 * hold only while sector order and sizes stay the same between reading and writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.Requests.Modbus;
using IxvoNix.Core.DataIO.Progress;
using Common.Library;
using System.Threading.Tasks;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using System.Collections;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.DataIO.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies
{
    public class DataConstructionStrategyBase : IDataConstructor
    {
        /// <summary>
        /// Has no data groups, so its fetch returns an empty list after resetting the observer to
        /// 0.
        /// </summary>
        public static DataConstructionStrategyBase Empty { get; } = new DataConstructionStrategyBase();

        protected const int NUMBER_OF_CZAZNT_RESERVER_LABELS = 512;
        /// <summary>
        /// Used throughout as the byte width of one half-page record, not only as a label count.
        /// </summary>
        protected const int NUMBER_OF_LABELS_PER_MODULE = 16;
        protected const int LABEL_SECTOR_REGISTERS_COUNT = 120;
        protected const int TRACKS_PER_LABEL_SECTOR = 5;

        protected List<DataGroup> _dataGroups = new List<DataGroup>();

        public virtual async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, int setNum, System.Threading.CancellationToken ct)
        {
            var resultBasis = new List<byte[]>();

            // The observer total is one step per sector across all groups, matching the single
            // Increment after each fetch.
            int numberOfAllSectors = _dataGroups.Sum(x => x.MemorySectors.Count);
            observer.ResetToConfig(numberOfAllSectors);

            foreach (var dataGroup in _dataGroups)
            {
                var currentBasis = new List<byte>();

                foreach (var sector in dataGroup.MemorySectors)
                {
                    ct.ThrowIfCancellationRequested();
                    var fetchedData = await client.FetchSectorDataAsync(obj.Connection, sector, ct);

                    if (fetchedData == null)
                    {
                        throw new ArgumentException("Could not fetch neccessary data");
                    }
                    var flattenData = fetchedData
                        .SelectMany(x => x)
                        .ToList();

                    // Pads each sector with 0xFF to a multiple of 16 so the next sector starts on
                    // a fresh record. A 10-register sector gives 20 bytes, is padded to 32 and
                    // yields two records. This is the same advance GetSectorBasis makes.
                    while (flattenData.Count % NUMBER_OF_LABELS_PER_MODULE != 0)
                        flattenData.Add(0xFF);

                    currentBasis.AddRange(flattenData);
                    observer.Increment(1);
                }
                var flattenCurrentBasis = currentBasis.ToArray();
                for (int i = 0; i < flattenCurrentBasis.Length; i += NUMBER_OF_LABELS_PER_MODULE)
                {
                    // 16 + 1 + 5 = 22 bytes. Data goes to offsets 1 to 16, and byte 0 and bytes 17
                    // to 21 stay zero. GetSectorBasis and InsertSectorBasis use the same offsets.
                    var label = new byte[NUMBER_OF_LABELS_PER_MODULE + 1 + 5];
                    Array.Copy(flattenCurrentBasis, i, label, 1, NUMBER_OF_LABELS_PER_MODULE);
                    resultBasis.Add(label);
                }
            }
            PrintDataGroupsContents(_dataGroups, resultBasis);

            return resultBasis;
        }

        /// <summary>
        /// Writes only the sectors that changed, or every sector when connected. A failed write
        /// stops the run only if the device no longer answers a ping; otherwise the loop goes on
        /// and false is returned at the end.
        /// </summary>
        public virtual async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, int setNum, System.Threading.CancellationToken ct)
        {
            // ToArray runs the lazy change scan, including its cancellation checks, to the end
            // before any write starts, and gives the count for the observer.
            var requests = FindChangesAndCreateRequests(obj, ct).ToArray();
            observer.ResetToConfig(requests.Length);
            var result = true;

            foreach (var request in requests)
            {
                bool isWriteSuccess = await client.WriteSectorData(obj.Connection, request, ct);

                if (isWriteSuccess == false)
                {
                    Reporter.LogError($"Failed to write data to sector. Request: {request.Sector.Header}, {BitConverter.ToString(request.Data.ToArray())}");
                    result = false;

                    // The ping ignores ct, so the device check still runs after cancellation has
                    // been requested.
                    bool isTransmitting = await Tasks.PingAsync(obj.Connection, System.Threading.CancellationToken.None);
                    if (isTransmitting == false)
                        return false;
                }

                observer.Increment(1);
                // The basis is updated only after a successful write.
                if (isWriteSuccess)
                    InsertSectorBasis(obj, request.Data, request.SourceIndex);
            }

            return result;
        }

        /// <summary>
        /// Each sector's exception is caught; that sector is skipped, the result becomes false and
        /// halfPageIndex is moved past the sector's half-pages.
        /// </summary>
        public virtual bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client, ConfigurationObject obj)
        {
            int halfPageIndex = 0;
            int dataIndex = 0;

            IList<byte[]> rawData = obj.Translate();
            var basis = obj.Basis;

            var result = true;
            foreach (var dataGroup in _dataGroups)
            {
                foreach (var sector in dataGroup.MemorySectors)
                {
                    try
                    {
                        // The sector's first half-page index is kept before GetSectorBasis moves
                        // halfPageIndex past the sector.
                        dataIndex = halfPageIndex;
                        var (_, dataFromObject) = GetSectorBasis(basis, rawData, sector.RegistersCount, ref halfPageIndex);
                        result &= client.Write(new ModbusWriteRequest(sector, dataFromObject, dataIndex));
                    }
                    catch (Exception)
                    {
                        // Recomputes the sector's half-page count, rounded up, from its saved
                        // start. The exception may come before or after GetSectorBasis moved the
                        // index, and either way the next sector starts at the right record.
                        // Example: 54 registers give 108 bytes, and (108 + 15) / 16 = 7.
                        halfPageIndex = dataIndex + (sector.RegistersCount * 2 + NUMBER_OF_LABELS_PER_MODULE - 1) / NUMBER_OF_LABELS_PER_MODULE;
                        result = false;
                    }
                }
            }

            return result;
        }

        public virtual List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client, ConfigurationObject obj)
        {
            var resultBasis = new List<byte[]>();

            foreach (var dataGroup in _dataGroups)
            {
                var currentBasis = new List<byte>();

                foreach (var sector in dataGroup.MemorySectors)
                {
                    var fetchedData = client.ReadSectorData(sector);
                    currentBasis.AddRange(fetchedData);

                    // Padding the running total gives the same result as padding each sector,
                    // because the total is already a multiple of 16 before each append.
                    while (currentBasis.Count % NUMBER_OF_LABELS_PER_MODULE != 0)
                        currentBasis.Add(0xFF);
                }

                var flattenCurrentBasis = currentBasis.ToArray();
                for (int i = 0; i < flattenCurrentBasis.Length; i += NUMBER_OF_LABELS_PER_MODULE)
                {
                    var label = new byte[NUMBER_OF_LABELS_PER_MODULE + 1 + 5];
                    Array.Copy(flattenCurrentBasis, i, label, 1, NUMBER_OF_LABELS_PER_MODULE);
                    resultBasis.Add(label);
                }
            }

            return resultBasis;
        }

        protected virtual DataGroup CreateLabelsDataGroup(IHasTracks module)
        {

            // Each module address owns 16 consecutive label codes above the first 512: address 2
            // gives start code 544.
            var startCode = NUMBER_OF_CZAZNT_RESERVER_LABELS + module.Address * NUMBER_OF_LABELS_PER_MODULE;
            // One label sector per five tracks, rounded up: 5 tracks give 1 and 7 give 2. With 0
            // tracks, (-1) / 5 truncates to 0, so there is still one sector.
            var howManySectors = (module.GetTracks().Count - 1) / TRACKS_PER_LABEL_SECTOR + 1;

            List<MemorySector> labelsSectors = new List<MemorySector>(Enumerable
                .Range(0, howManySectors)
                .Select(x => new LabelSector(11512, LABEL_SECTOR_REGISTERS_COUNT, (ushort)(startCode + x), $"TrackHeadersSectors {x + 1}")));

            // The module-names sector is put at the front, so it comes before the track label
            // sectors in the layout.
            labelsSectors.Insert(0, new FunctionSector(60000, 54, 15, 3, 0, 0, "Module names", false));

            return DataGroup.Create("LBL", labelsSectors);
        }

        private IEnumerable<ModbusWriteRequest> FindChangesAndCreateRequests(ConfigurationObject obj, System.Threading.CancellationToken ct)
        {
            int halfPageIndex = 0;
            int dataIndex = 0;

            IList<byte[]> rawData = obj.Translate();
            var basis = obj.Basis;

            foreach (var dataGroup in _dataGroups)
            {
                foreach (var sector in dataGroup.MemorySectors)
                {

                    ct.ThrowIfCancellationRequested();

                    // halfPageIndex moves forward for every sector, skipped ones included, so the
                    // records of later sectors stay aligned.
                    dataIndex = halfPageIndex;
                    (var sectorBasis, var dataFromObject) = GetSectorBasis(basis, rawData, sector.RegistersCount, ref halfPageIndex);

                    // A sector is written when its bytes in Basis differ from the translated
                    // object data, or whenever the object is connected.
                    if (!StructuralComparisons.StructuralEqualityComparer.Equals(sectorBasis, dataFromObject)
                        || obj.State == DEVICE_STATE.CONNECTED)
                    {

                        // A safety-module sector is not written when bytes 2 and 3 of its new data
                        // are equal and its stored basis is all zero. This needs at least four
                        // bytes of data.
                        if (sector is SafetyModuleConfigSector)
                        {
                            if ((dataFromObject[2] ^ dataFromObject[3]) == 0)
                            {
                                if (Array.TrueForAll(sectorBasis, x => x == 0))
                                {
                                    continue;
                                }
                            }
                        }
                        yield return new ModbusWriteRequest(sector, dataFromObject, dataIndex);
                    }
                }
            }
        }

        protected void PrintDataGroupsContents(IEnumerable<DataGroup> groups, List<byte[]> resultBasis)
        {
            int halfPagesCounter = 0;
            foreach (var group in groups)
                halfPagesCounter = PrintGroupContent(group, resultBasis, halfPagesCounter);
        }

        protected int PrintGroupContent(DataGroup dataGroup, List<byte[]> resultBasis, int halfPagesCounter = 0)
        {
            foreach (var sector in dataGroup.MemorySectors)
            {
                int bytesCount = sector.RegistersCount * 2;
                for (; bytesCount % NUMBER_OF_LABELS_PER_MODULE != 0; bytesCount++) { }

                int halfPagesCount = bytesCount / NUMBER_OF_LABELS_PER_MODULE;
                for (int i = 0; i < halfPagesCount; i++)
                {
                }
            }

            return halfPagesCounter;
        }

        protected void InsertSectorBasis(ConfigurationObject obj, ReadOnlySpan<byte> data, int index)
        {
            int currentLength;
            int halfPageIndexInSector = 0;

            while (true)
            {
                // Takes up to 16 bytes per record and copies them to offsets 1 to 16 of record
                // index plus the chunk number. 40 bytes fill three records with 16, 16 and 8
                // bytes. 32 bytes give a third pass of length 0, which writes nothing and stops
                // the loop. Basis must already hold those records, and a short last chunk leaves
                // the rest of its record as it was.
                currentLength = MathUtils.LimitToRange(data.Length - halfPageIndexInSector * NUMBER_OF_LABELS_PER_MODULE, 0, NUMBER_OF_LABELS_PER_MODULE);

                var sectorData = data.Slice(halfPageIndexInSector * NUMBER_OF_LABELS_PER_MODULE, currentLength);

                for (int regIndex = 1; regIndex <= sectorData.Length; regIndex++)
                {
                    obj.Basis[index + halfPageIndexInSector][regIndex] = sectorData[regIndex - 1];
                }

                if (sectorData.Length != NUMBER_OF_LABELS_PER_MODULE)
                    break;

                halfPageIndexInSector++;
            }
        }

        /// <summary>
        /// Returns the sector's bytes from Basis and from the translated data, as a pair. A record
        /// missing from basis leaves zeros in the first array, but rawData has no such bounds
        /// check, so a short rawData throws.
        /// </summary>
        protected (byte[], byte[]) GetSectorBasis(IList<byte[]> basis, IList<byte[]> rawData, int sectorRegistersCount, ref int halfPageIndex)
        {
            var maxRegisters = sectorRegistersCount * 2;
            var stubByte = new byte[maxRegisters];
            var dataFromConfig = new byte[maxRegisters];

            for (int i = 0; i < maxRegisters; i++)
            {
                // Byte i of the sector sits in record halfPageIndex + i / 16 at offset 1 + i % 16:
                // byte 17 is in the second record at offset 2.
                int index = halfPageIndex + i / NUMBER_OF_LABELS_PER_MODULE;
                int j = 1 + i % NUMBER_OF_LABELS_PER_MODULE;

                dataFromConfig[i] = rawData[index][j];
                if (index < basis.Count)
                {
                    stubByte[i] = basis[index][j];
                }
            }

            // Advances the caller's index by the byte count rounded up to 16: 120 registers give
            // 240 bytes and 15 records.
            while (maxRegisters % NUMBER_OF_LABELS_PER_MODULE != 0)
                maxRegisters++;

            halfPageIndex += maxRegisters / NUMBER_OF_LABELS_PER_MODULE;

            return (stubByte, dataFromConfig);
        }
    }
}
