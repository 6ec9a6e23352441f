/*
 * Reads device configuration over Modbus and reports progress while doing it.
 * FetchAllConfigurationAsync works out the set number and a construction strategy for the object,
 * then hands the strategy this fetcher, the observer and the set number. FetchSectorDataAsync is
 * the per-sector entry point and picks a read path by sector type. The read paths retry a fixed
 * number of times and accept a reply only when its length matches the register count. They
 * substitute zero bytes when the device answers with the no-data error, and return null when every
 * try fails. The Progress property holds the observer only while one FetchAllConfigurationAsync
 * call runs.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Models;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionBank;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class ModbusDeviceConfigurationFetcher : IConfigurationFetcher, IModbusConfigurationFetcher
    {


        /// <summary>
        /// Try limits differ by path: plain register reads get 5 tries per address block, while
        /// read/write sector requests get 15 tries in total.
        /// </summary>
        private const int REQUEST_TRIES_NUMBER = 5;
        private const int READ_WRITE_REQUEST_TRIES_NUMBER = 15;
        /// <summary>
        /// Fill byte used for every byte of a sector the device reports as having no data.
        /// </summary>
        private const byte DEFAULT_DATA_VALUE = 0x00;
        /// <summary>
        /// Bytes in front of the register payload in a reply frame; both the length check and the
        /// extraction depend on it.
        /// </summary>
        private const int DEFAULT_PREAMBLE_LENGTH = 4;

        /// <summary>
        /// Set at the start of FetchAllConfigurationAsync and cleared in its finally block, so it
        /// is null whenever no fetch is running.
        /// </summary>
        public IProgressObserver Progress { get; private set; }

        public async Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            Progress = observer;
            try
            {
                // The set comes from the object itself or, failing that, from its parent. Set is
                // shifted by one, so Set 0 is sent as 1, leaving 0 for objects with no set owner.
                IUsesSets sets = obj as IUsesSets ?? obj.Parent as IUsesSets;
                int setNum = sets == null ? 0 : sets.Set + 1;
                IDataConstructor fetchStrategy = DataStrategiesBank.Get(obj);
                // A missing strategy throws here, inside the try, so it is reported through the
                // general catch and then rethrown.
                if (fetchStrategy == null)
                {
                    throw new ArgumentException("Invalid confObj type: " + obj.Type.Name + ". Could not find strategy.");
                }

                // The strategy receives this fetcher as well as the observer, the set number and
                // the token.
                List<byte[]> data = await fetchStrategy
                    .ConstructConfiguration(this, obj, observer, setNum, ct);

                Progress.ReportStatus(APPLICATION_STATUS.NORMAL, "Pobieranie konfiguracji zakończone");
                return data;
            }
            catch (OperationCanceledException)
            {
                // Cancellation becomes a null result instead of an exception; any other failure is
                // logged and rethrown to the caller.
                Progress.ReportStatus(APPLICATION_STATUS.ERROR, "Przerwano pobieranie konfiguracji.");
                return null;
            }
            catch (Exception e)
            {
                Progress.ReportStatus(APPLICATION_STATUS.ERROR, "Pobieranie konfiguracji nieudane");
                Progress.ReportLog(LOG_ENTRY_TYPE.ERROR, "Error while fetching modbus configuration: " + e.Message);
                throw;
            }
            finally
            {
                // Runs after the status reports above, which is why they can still use Progress.
                Progress = null;
            }
        }

        public async Task<List<byte[]>> FetchAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            // Returns an empty list without contacting the device.
            return await Task.FromResult(new List<byte[]>());
        }

        /// <summary>
        /// Reads through the fetcher passed in, not through this instance, and cannot be cancelled.
        /// </summary>
        public async Task<int> FetchSetNumberAsync(ModbusDeviceConfigurationFetcher fetcher, DeviceConnection connection)
        {
            MemorySector s = new MemorySector("SET", 20,
                20, ModbusAccess.ReadRegister);

            // A null result, meaning every try failed, becomes an ArgumentException.
            List<byte[]> data = await fetcher.FetchSectorDataAsync(connection, s, CancellationToken.None) ?? throw new ArgumentException("Could not fetch set number register value.");
            // Takes the second byte of the first block, with the preamble already stripped, and
            // clamps it to 1..4; for example a byte of 7 yields 4 and a byte of 0 yields 1.
            return MathUtils.LimitToRange((int)data[0][1], 1, 4);
        }

        public async Task<List<byte[]>> FetchSectorDataAsync(DeviceConnection conn, MemorySector sector, CancellationToken ct, int setNum = 0)
        {
            // Case order matters. SafetyModuleConfigSector is handled as a FunctionSector, and the
            // MemorySector case catches any sector not matched earlier, so more specific cases
            // must stay above it. Because the parameter is a MemorySector, default is reached only
            // for null.
            switch (sector)
            {
                case SafetyModuleConfigSector s:
                    return await FetchReadWriteSectorAsync(conn, s, setNum, ct);
                case FunctionSector s:
                    return await FetchReadWriteSectorAsync(conn, s, setNum, ct);
                case LabelSector s:
                    return await FetchLabelSectorAsync(conn, s, ct);
                case MemorySector s:
                    return await FetchReadSectorAsync(conn, s, ct);
                default:
                    throw new ArgumentNullException(nameof(sector));
            }
        }

        private async Task<List<byte[]>> FetchLabelSectorAsync(DeviceConnection conn, LabelSector lSector, CancellationToken ct)
        {
            // Only the first read/write address pair is used.
            AddressPair addrPair = lSector.GetAdresses(ModbusAccess.ReadWriteRegister).First();
            byte[] lblCode = new byte[2];
            Translator.InsertUInt16(lSector.Code, lblCode, 0, Common.Library.Endianness.Little);
            // Argument positions follow the other Create calls: the fourth and fifth give the read
            // range, the sixth and seventh the write range. Here the code goes to the single
            // register at StartAddress, and RegistersCount registers are read from the register
            // after it.
            byte[] readSectorFrame = ModbusFrameFactory.Create(
                lblCode,
                conn.DeviceInterfaceAddress,
                ModbusAccess.ReadWriteRegister,
                addrPair.StartAddress + 1, //addresing start addres
                addrPair.RegistersCount,   //addservice start addres
                addrPair.StartAddress,
                1                          //frame header offset
            );
            // Outcome per try: a valid reply of the right length returns its payload. A valid
            // reply of the wrong length, or any other response type, tries again. The no-data
            // error returns zero bytes at once. After 15 failed tries the result is null.
            for (int i = 0; i < READ_WRITE_REQUEST_TRIES_NUMBER; i++)
            {
                // Checked before each try, so cancellation surfaces as OperationCanceledException
                // to the caller.
                ct.ThrowIfCancellationRequested();
                Result result = await conn.AdvancedExchangeRead(readSectorFrame, REQUEST_TYPE.READ);
                switch (result.ResponseType)
                {
                    case RESPONSE_TYPE.RESPONSE_VALID:
                        if (ResponseDataLengthValidation(addrPair)(result.Frame))
                        {
                            return ExtractDataFromReceivedFrame(result.Frame);
                        }
                        break;
                    case RESPONSE_TYPE.ERROR_NO_DATA:
                        Reporter.LogError("No data in sector " + lSector.Header + ". Received exception 97-04.");
                        return CreateDefaultDataForSector(addrPair);
                    default:
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds one result entry per address pair, in address order; each pair is read with its
        /// own frame and its own five tries.
        /// </summary>
        private async Task<List<byte[]>> FetchReadSectorAsync(DeviceConnection conn, MemorySector sector, CancellationToken ct)
        {
            List<byte[]> data = new List<byte[]>();
            foreach (AddressPair address in sector.GetAdresses(ModbusAccess.ReadRegister))
            {
                byte[] frameData = ModbusFrameFactory.Create(
                    null,
                    conn.DeviceInterfaceAddress,
                    ModbusAccess.ReadRegister,
                    address.StartAddress,
                    address.RegistersCount,
                    0, 0
                );
                // Entry count before this block, used below to tell whether the block produced an
                // entry.
                int blocksRead = data.Count;
                for (int i = 0; i < REQUEST_TRIES_NUMBER; i++)
                {
                    ct.ThrowIfCancellationRequested();
                    Result result = await conn.AdvancedExchangeRead(frameData, REQUEST_TYPE.READ);
                    if (result.ResponseType == RESPONSE_TYPE.RESPONSE_VALID)
                    {
                        if (ResponseDataLengthValidation(address)(result.Frame))
                        {
                            data.AddRange(ExtractDataFromReceivedFrame(result.Frame));
                            break;
                        }
                    }
                    else if (result.ResponseType == RESPONSE_TYPE.ERROR_NO_DATA)
                    {
                        Reporter.LogError("No data in sector " + sector.Header + ". Received exception 97-04.");
                        data.AddRange(CreateDefaultDataForSector(address));
                        break;
                    }
                }
                // A block no try could read fails the sector (null, as the callers expect),
                // rather than leaving it out and shifting every later offset.
                if (data.Count == blocksRead)
                {
                    return null;
                }
            }
            return data;
        }

        /// <summary>
        /// Same retry and fallback rules as the label path, but the request carries the sector
        /// header built by CreateReadWriteFrame.
        /// </summary>
        private async Task<List<byte[]>> FetchReadWriteSectorAsync(DeviceConnection conn, FunctionSector sector, int setNum, CancellationToken ct)
        {
            AddressPair addrPair = sector.GetAdresses(ModbusAccess.ReadWriteRegister).First();
            byte[] frameData = CreateReadWriteFrame(conn, sector, addrPair, setNum);
            for (int i = 0; i < READ_WRITE_REQUEST_TRIES_NUMBER; i++)
            {
                ct.ThrowIfCancellationRequested();
                Result result = await conn.AdvancedExchangeRead(frameData, REQUEST_TYPE.READ);
                switch (result.ResponseType)
                {
                    case RESPONSE_TYPE.RESPONSE_VALID:
                        if (ResponseDataLengthValidation(addrPair)(result.Frame))
                        {
                            return ExtractDataFromReceivedFrame(result.Frame);
                        }
                        break;
                    case RESPONSE_TYPE.ERROR_NO_DATA:
                        Reporter.LogError("No data in sector " + sector.Header + ". Received exception 97-04.");
                        return CreateDefaultDataForSector(addrPair);
                    default:
                        break;
                }
            }
            return null;
        }

        private static List<byte[]> ExtractDataFromReceivedFrame(byte[] frame)
        {
            // Returns a single entry holding everything after the preamble; a 24-byte reply yields
            // 20 data bytes.
            return new List<byte[]>() { frame.Skip(DEFAULT_PREAMBLE_LENGTH).ToArray() };
        }

        private static List<byte[]> CreateDefaultDataForSector(AddressPair addrPair)
        {
            // Two zero bytes per register, the same length a valid payload would have; 10
            // registers give 20 zeros.
            return new List<byte[]>() { Enumerable.Repeat(DEFAULT_DATA_VALUE, 2 * addrPair.RegistersCount).ToArray() };
        }

        private static Func<byte[], bool> ResponseDataLengthValidation(AddressPair pair)
        {
            // Exact match required: for 10 registers only a 24-byte frame passes.
            return (receivedData) => receivedData.Length == pair.RegistersCount * 2 + DEFAULT_PREAMBLE_LENGTH;
        }

        private static byte[] CreateReadWriteFrame(DeviceConnection conn, FunctionSector sector, AddressPair addrPair, int setNum)
        {
            // Sectors that support sets carry the set number in the fourth header field, and all
            // others carry their ControlIndex; a setNum of 0 is passed on as 0.
            ushort setVal = sector.SupportsSets ? (ushort)setNum : sector.ControlIndex;

            ArrayBuilder<byte> builder = new ArrayBuilder<byte>();

            // Each field's BitConverter bytes go through AppendReverse. The four fields are
            // written as four registers at StartAddress, and reading starts right after them at
            // StartAddress+4.
            builder.AppendReverse(BitConverter.GetBytes(sector.Identificator));
            builder.AppendReverse(BitConverter.GetBytes(sector.ModuleIndex));
            builder.AppendReverse(BitConverter.GetBytes(sector.FunctionIndex));
            builder.AppendReverse(BitConverter.GetBytes(setVal));

            return ModbusFrameFactory.Create(builder.GetArray(),
                conn.DeviceInterfaceAddress,
                ModbusAccess.ReadWriteRegister,
                addrPair.StartAddress + 4,
                addrPair.RegistersCount,
                addrPair.StartAddress,
                4
            );
        }

    }
}
