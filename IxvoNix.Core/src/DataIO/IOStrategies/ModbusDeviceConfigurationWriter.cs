/*
 * Writes device configuration over Modbus. WriteAllConfigurationAsync works out the set number and
 * a construction strategy, which receives this writer. WriteSectorData is the per-sector entry
 * point and dispatches by sector type to one of five write methods. Each method leaves retries to
 * the connection's ExchangeReadAsync and treats a null reply as failure. Depending on the method,
 * it confirms success by comparing part of the reply with what was sent. Data of the wrong length
 * throws ArgumentException or an index error.
 */
using Common.Library;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionBank;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.Requests.Modbus;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Connection;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class ModbusDeviceConfigurationWriter : IModbusConfigurationWriter, IConfigurationWriter
    {
        /// <summary>
        /// Passed to ExchangeReadAsync as the try count; the safety module path uses its own
        /// literal 20 instead.
        /// </summary>
        private const int REQUEST_TRIES_NUMBER = 10;
        /// <summary>
        /// Header registers in front of the data on read/write sectors: four fields, 8 bytes.
        /// </summary>
        private const int FUNC_SECTOR_ADDRESSING_REG_NUMBER = 4;
        /// <summary>
        /// Reply bytes skipped before the echoed data is compared.
        /// </summary>
        private const int RESPONSE_PREAMBLE_BYTE_COUNT = 4;
        private const int REG_BYTE_COUNT = 2;

        public async Task<bool> WriteAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            // Checked outside the try, so cancellation before the write starts throws instead of
            // returning false.
            ct.ThrowIfCancellationRequested();
            try
            {
                IUsesSets sets = obj as IUsesSets ?? obj.Parent as IUsesSets;
                // Same set resolution as the fetcher: Set plus one, or 0 when neither the object
                // nor its parent uses sets.
                int setNum = sets == null ? 0 : sets.Set + 1;
                // If Get returns null, the resulting exception is reported and rethrown by the
                // general catch below.
                return await DataStrategiesBank.Get(obj)
                    .ConstructConfiguration(this, obj, observer, setNum, ct);
            }
            catch (OperationCanceledException)
            {
                // Cancellation during the write is reported and returned as false; other errors
                // are logged and rethrown.
                observer.ReportStatus(APPLICATION_STATUS.ERROR, "Przerwano zapisywanie konfiguracji.");
                return false;
            }
            catch (Exception e)
            {
                observer.ReportStatus(APPLICATION_STATUS.ERROR, "Zapisywanie konfiguracji nieudane.");
                Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, "Error while writing modbus configuration: " + e.Message);
                throw;
            }
        }

        public async Task<bool> WriteAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            // Reports success without contacting the device.
            return await Task.FromResult(true);
        }

        public async Task<bool> WriteSectorData(DeviceConnection conn, ModbusWriteRequest request, CancellationToken ct)
        {
            // As in the fetcher, specific sector types must come before MemorySector, which
            // matches anything left over. BitSector goes straight to the single write, and default
            // is reached only for null.
            switch (request.Sector)
            {
                case SafetyModuleConfigSector s:
                    return await WriteReadWriteSafetyModuleSector(conn, s, request.Data, ct);
                case FunctionSector s:
                    return await WriteReadWriteSectorAsync(conn, s, request.Data, ct);
                case BitSector s:
                    return await WriteSectorSingleAsync(conn, s, request.Data, ct);
                case LabelSector s:
                    return await WriteLabelSectorAsync(conn, s, request.Data, ct);
                case MemorySector s:
                    return await WriteMemorySectorAsync(conn, s, request.Data, ct);
                default:
                    throw new ArgumentException("Request contains no sector.", nameof(request));
            }
        }

        /// <summary>
        /// Sends the label code and the label body in one read/write request. The write counts as
        /// good only if the registers read back match the body.
        /// </summary>
        private async Task<bool> WriteLabelSectorAsync(DeviceConnection conn, LabelSector sector, byte[] data, CancellationToken ct)
        {
            AddressPair addrPair = sector.GetAdresses(ModbusAccess.ReadWriteRegister).FirstOrDefault() ?? throw new ArgumentException("Input function sector contains no write addreses");

            // send label code as 1st block data
            byte[] lblCode = new byte[2];
            // The code fills the first written register, little-endian, ahead of the data.
            Translator.InsertUInt16(sector.Code, lblCode, 0, Common.Library.Endianness.Little);

            // send user data as 2nd block data
            ArrayBuilder<byte> dataData = new ArrayBuilder<byte>();
            dataData.Append(data);

            byte[] regData = CollectionUtils.ConcatArrays(lblCode, dataData.GetArray());

            // The data must fill the sector exactly, plus the two code bytes; for 8 registers the
            // data must be 16 bytes, giving 18 in total.
            if (regData.Length != sector.RegistersCount * REG_BYTE_COUNT + REG_BYTE_COUNT)
            {
                throw new ArgumentException("Data count invalid");
            }
            // Write range: RegistersCount+1 registers from StartAddress, holding the code plus the
            // data. Read range: RegistersCount registers from the register after the code, so the
            // reply should echo the body.
            byte[] frameData = ModbusFrameFactory.Create(
                regData,
                conn.DeviceInterfaceAddress,
                ModbusAccess.ReadWriteRegister,
                addrPair.StartAddress + 1,  //addresing start addres
                addrPair.RegistersCount,    //addservice start addres
                addrPair.StartAddress,
                addrPair.RegistersCount + 1 //frame header offset
            );

            byte[] result = await conn.ExchangeReadAsync(frameData, REQUEST_TYPE.WRITE, ct, REQUEST_TRIES_NUMBER);
            if (result == null)
            {
                return false;
            }
            result = result.Skip(RESPONSE_PREAMBLE_BYTE_COUNT).ToArray();   //skip response for preamble
            // The comparison runs over the reply's length after the preamble, against the data
            // without the code.
            return CollectionUtils.SeqenceCompare(dataData.GetArray(), result, 0, result.Length);

        }

        private async Task<bool> WriteMemorySectorAsync(DeviceConnection conn, MemorySector msector, byte[] data, CancellationToken ct)
        {
            bool result;
            // If the sector has any single-coil address, the whole sector goes through the
            // single-write path; otherwise each write-register block is written in turn.
            if (msector.GetAdresses(ModbusAccess.WriteSingleCoil).Count > 0)
            {
                result = await WriteSectorSingleAsync(conn, msector, data, ct);
            }
            else
            {
                result = await WriteSectorMultipleAsync(conn, msector, data, ct);
            }
            return result;
        }

        private async Task<bool> WriteSectorMultipleAsync(DeviceConnection conn, MemorySector sector, byte[] data, CancellationToken ct)
        {
            bool writeResult = true;
            int writeIndex = 0;
            // Consumes the data from the front, RegistersCount*2 bytes per address pair; pairs of
            // 2 and 3 registers take bytes 0–3 and then 4–9. Data shorter than that throws
            // IndexOutOfRangeException, and extra bytes are ignored.
            foreach (AddressPair addrPair in sector.GetAdresses(ModbusAccess.WriteRegister))
            {
                ArrayBuilder<byte> builder = new ArrayBuilder<byte>();
                for (int i = 0; i < addrPair.RegistersCount * REG_BYTE_COUNT; i++)
                {
                    builder.Append(data[writeIndex++]);
                }
                if (builder.Length != addrPair.RegistersCount * 2)
                {
                    throw new ArgumentException("Data count invalid");
                }

                byte[] frameData = ModbusFrameFactory.Create(
                    builder.GetArray(),
                    conn.DeviceInterfaceAddress,
                    ModbusAccess.WriteRegister,
                    0, 0,
                    addrPair.StartAddress,
                    addrPair.RegistersCount
                );

                // A null reply ends the method with false, leaving earlier blocks already written.
                byte[] resp = await conn.ExchangeReadAsync(frameData, REQUEST_TYPE.WRITE, ct, REQUEST_TRIES_NUMBER);
                if (resp != null)
                {
                    byte[] response = new byte[6];
                    // Reply bytes 1–6 are compared with the first six bytes of the sent frame.
                    Array.Copy(resp, 1, response, 0, response.Length); //pominiecie 1 bajtu
                    // A mismatch does not stop the loop: later blocks are still written, and the
                    // method returns false at the end.
                    writeResult &= CollectionUtils.SeqenceCompare(response, frameData, 0, response.Length);
                }
                else
                {
                    return false;
                }
            }
            return writeResult;
        }

        /// <summary>
        /// Writes one two-byte value in a single frame and checks that the reply carries the same
        /// two bytes back.
        /// </summary>
        private async Task<bool> WriteSectorSingleAsync(DeviceConnection conn, MemorySector sector, byte[] data, CancellationToken ct)
        {
            bool writeResult = true;

            AddressPair addrPair = sector.GetAdresses(ModbusAccess.WriteSingleCoil).FirstOrDefault() ?? throw new ArgumentException("Input bit sector contains no write addreses");
            // Only the upper bound is checked here; fewer than two bytes throws
            // IndexOutOfRangeException on the next line.
            if (data.Length > REG_BYTE_COUNT)
            {
                throw new ArgumentException("Data count invalid, too many bytes");
            }
            // The two bytes are swapped before sending: data {0x01, 0x02} goes out as {0x02,
            // 0x01}.
            byte[] writeData = { data[1], data[0] };
            byte[] frameData = ModbusFrameFactory.Create(
                writeData,
                conn.DeviceInterfaceAddress,
                ModbusAccess.WriteSingleCoil,
                0, 0,
                addrPair.StartAddress,
                addrPair.RegistersCount
            );
            byte[] response = await conn.ExchangeReadAsync(frameData, REQUEST_TYPE.WRITE, ct, REQUEST_TRIES_NUMBER);
            if (response != null)
            {
                byte[] incomingData = new byte[writeData.Length];
                // The echoed value is taken from reply bytes 5 and 6 and compared with the swapped
                // bytes.
                Array.Copy(response, 5, incomingData, 0, incomingData.Length);
                writeResult &= CollectionUtils.SeqenceCompare(incomingData, writeData, 0, incomingData.Length);
            }
            else
            {
                return false;
            }
            return writeResult;
        }

        /// <summary>
        /// Writes a function sector as header plus data. Unlike the fetcher, the fourth header
        /// field here is always ControlIndex, never the set number.
        /// </summary>
        private async Task<bool> WriteReadWriteSectorAsync(DeviceConnection conn, FunctionSector sector, byte[] data, CancellationToken ct)
        {
            AddressPair addrPair = sector.GetAdresses(ModbusAccess.ReadWriteRegister).FirstOrDefault() ?? throw new ArgumentException("Input function sector contains no write addreses");
            // The address lookup above runs first, so a read-only sector without a read/write
            // address still throws. With an address, nothing is sent and the write counts as done.
            if (sector.ReadOnly)
            {
                return true;
            }
            ArrayBuilder<byte> builderId = new ArrayBuilder<byte>();
            builderId.AppendReverse(BitConverter.GetBytes(sector.Identificator));
            builderId.AppendReverse(BitConverter.GetBytes(sector.ModuleIndex));
            builderId.AppendReverse(BitConverter.GetBytes(sector.FunctionIndex));
            builderId.AppendReverse(BitConverter.GetBytes(sector.ControlIndex));

            ArrayBuilder<byte> builderData = new ArrayBuilder<byte>();
            builderData.Append(data);

            byte[] frmData = CollectionUtils.ConcatArrays(builderId.GetArray(), builderData.GetArray());

            // Eight header bytes plus the data; for 6 registers the data must be 12 bytes, 20 in
            // total.
            if (frmData.Length != sector.RegistersCount * REG_BYTE_COUNT + 8)
            {
                throw new ArgumentException("Data count invalid");
            }
            // Write range: header and data, RegistersCount+4 registers from StartAddress. Read
            // range: RegistersCount registers after the header.
            byte[] frameData = ModbusFrameFactory.Create(
                frmData,
                conn.DeviceInterfaceAddress,
                ModbusAccess.ReadWriteRegister,
                addrPair.StartAddress + 4,
                addrPair.RegistersCount,
                addrPair.StartAddress,
                addrPair.RegistersCount + 4
            );
            // Any non-null reply counts as success; its content is not checked.
            byte[] result = await conn.ExchangeReadAsync(frameData, REQUEST_TYPE.WRITE, ct, REQUEST_TRIES_NUMBER);
            if (result == null)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Same header-plus-data payload as a function sector, but the read range is the four
        /// header registers themselves, and success requires the echoed header to match.
        /// </summary>
        private async Task<bool> WriteReadWriteSafetyModuleSector(DeviceConnection conn, SafetyModuleConfigSector sector, byte[] data, CancellationToken ct)
        { 
            AddressPair addrPair = sector.GetAdresses(ModbusAccess.ReadWriteRegister).FirstOrDefault() ?? throw new ArgumentException("Input function sector contains no write addreses");
            ArrayBuilder<byte> headerData = new ArrayBuilder<byte>();
            headerData.AppendReverse(BitConverter.GetBytes(sector.Identificator));
            headerData.AppendReverse(BitConverter.GetBytes(sector.ModuleIndex));
            headerData.AppendReverse(BitConverter.GetBytes(sector.FunctionIndex));
            headerData.AppendReverse(BitConverter.GetBytes(sector.ControlIndex));

            ArrayBuilder<byte> builderData = new ArrayBuilder<byte>();
            builderData.Append(data);

            byte[] frmData = CollectionUtils.ConcatArrays(headerData.GetArray(), builderData.GetArray());

            if (frmData.Length != sector.RegistersCount * REG_BYTE_COUNT + 8)
            {
                throw new ArgumentException("Data count invalid");
            }
            byte[] frameData = ModbusFrameFactory.Create(
                frmData,
                conn.DeviceInterfaceAddress,
                ModbusAccess.ReadWriteRegister,
                addrPair.StartAddress,  //jezeli tablica to dlugosc danych znajduje sie na poczatku
                FUNC_SECTOR_ADDRESSING_REG_NUMBER,
                addrPair.StartAddress,  //jezeli tablica to dlugosc danych znajduje sie na poczatku
                FUNC_SECTOR_ADDRESSING_REG_NUMBER + addrPair.RegistersCount
            );
            // Uses 20 tries rather than REQUEST_TRIES_NUMBER.
            byte[] response = await conn.ExchangeReadAsync(frameData, REQUEST_TYPE.WRITE, ct, 20);
            if (response == null)
            {
                return false;
            }
            response = response.Skip(RESPONSE_PREAMBLE_BYTE_COUNT).ToArray();   //skip response for preamble
            // Only the first three header fields (6 bytes) are compared, so the ControlIndex field
            // is not checked.
            return CollectionUtils.SeqenceCompare(headerData.GetArray(), response, 0, 3 * REG_BYTE_COUNT);
        }
    }
}
