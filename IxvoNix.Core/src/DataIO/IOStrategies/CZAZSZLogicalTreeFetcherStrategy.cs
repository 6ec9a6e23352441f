using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.StatusReporter;
using IxvoNix.Core.StatusReporter.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    /// <summary>
    ///     A class for fetching a device logical tree using the hybrid presence list for vcZAZ/cZAZ
    /// </summary>
    /// <seealso cref="ILogicalTreeFetcherStrategy" />
    public class CZAZSZLogicalTreeFetcherStrategy : ILogicalTreeFetcherStrategy
    {
        /// <summary>
        ///     Fetches the device logical tree
        /// </summary>
        /// <param name="conn">The connection used to communicate with the device.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <param name="reporter">Progress reporter.</param>
        /// <returns>Updated logical tree.</returns>
        /// <exception cref="ArgumentException"></exception>
        public async Task<MLGBase> FetchLogicalTreeAsync(DeviceConnection conn, CancellationToken ct,
            IProgressReporter reporter)
        {
            // A negative real ID means the device type has no mapping; the error is logged before
            // throwing so the connection ID is recorded.
            var deviceID = WorldWindowToRealDeviceMap.GetDeviceRealId(conn.DeviceTypeID);
            if (deviceID < 0)
            {
                reporter.ReportLog(LOG_ENTRY_TYPE.ERROR,
                    $"Could not find device of ID: {conn.ResolvedID}");
                throw new ArgumentException();
            }
            var device = ConfigurationObjectDatabase.GetDevice(deviceID)
                         ?? throw new ArgumentException();

            // Only ZSZ devices carry the hybrid presence list read below; any other type stops
            // here.
            if (!(device is ZSZ_MLG zszDevice))
            {
                reporter.ReportLog(LOG_ENTRY_TYPE.ERROR,
                    "Device was not ZSZ:" + conn.ResolvedID);
                throw new ArgumentException();
            }

            var data = new List<byte[]>();

            // The presence list is split over sector addresses 2 and 3, read in that order so
            // data[0] is sector 2 and data[1] is sector 3.
            for (byte sectorAddress = 2; sectorAddress <= 3; sectorAddress++)
            {
                var askFrame = conn.CreateFrame(null, QUESTION_TYPE.PRESENCE, sectorAddress, 0);

                var answerFrame = await conn.ExchangeReadAsync(askFrame, REQUEST_TYPE.READ, ct, 3);
                if (answerFrame != null)
                {
                    // Takes 22 bytes starting at offset 6 of the answer, matching the 22-byte
                    // sectors the encoder produces.
                    var rcvData = answerFrame.GetActualData(6, 22);
                    data.Add(rcvData);
                }
                else
                {
                    // A missing answer aborts the whole fetch, so a partial list is never
                    // translated.
                    Reporter.StatusError("Nie otrzymano odpowiedzi z urządzenia");
                    throw new InvalidOperationException(
                        $"In SingleprocessorLogicalTreeFetcherStrategy " +
                        $",did not receive answer from {conn.TargetName} " +
                        $"for ask {BitConverter.ToString(askFrame)}");
                }
            }

            // Translation indexes both data[0] and data[1], so fewer than two frames would fail
            // there; the device is returned without children instead.
            if (data.Count != 2)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Pobieranie struktury logicznej urządzenia zakończone niepowodzeniem");
                Reporter.Log(LOG_ENTRY_TYPE.ERROR, "Could not get two frames of configuration!");
                return zszDevice;
            }

            var modules = TranslateHybridPresenceList(data);

            foreach (var module in modules)
                zszDevice.AddChild(module);

            // Check whether the device is two-case
            zszDevice.IsTwoCase = zszDevice.Children.Any(x => x.CaseNumber > 0);


            // Status, order and connection are applied after all children are added so they reach
            // every module.
            zszDevice.ReassignParentStatus();
            zszDevice.RestoreOrder();
            zszDevice.ChangeConnection(conn);

            reporter.ReportProgress(APPLICATION_STATUS.NORMAL, "Pobieranie struktury logicznej urządzenia zakończone");

            // Children end up sorted by address regardless of the order they were read in.
            zszDevice.Children.Sort(x => x.Address);
            return zszDevice;
        }

        /// <summary>
        ///     Constructs a virtual module from its presence byte.
        /// </summary>
        /// <param name="moduleToAdd">The module to add.</param>
        /// <param name="data">The raw data received from the device.</param>
        private static ConfigurationObject ConstructVirtualModule(ConfigurationObject moduleToAdd,
            byte data)
        {
            // Presence byte layout: bits 0-5 address, bit 6 case number, bit 7 double flag. For
            // example 0xC5 gives address 5, case 1, double.
            moduleToAdd.Address = (byte)data.TakeBits(firstBit: 0, length: 6);
            moduleToAdd.CaseNumber = Convert.ToByte(data.IsBitSet(6));
            moduleToAdd.IsDouble = data.IsBitSet(7);
            // Virtual modules get the virtual fetcher and writer; real modules keep whatever
            // strategies the database module has.
            moduleToAdd.IsVirtual = true;
            moduleToAdd.FetcherStrategy = new VirtualDeviceConfigurationFetcher();
            moduleToAdd.WriterStrategy = new VirtualDeviceConfigurationWriter();
            return moduleToAdd;
        }

        /// <summary>
        ///     Constructs a real module from its presence byte.
        /// </summary>
        /// <param name="moduleToAdd">The module to add.</param>
        /// <param name="moduleData">The module raw data to retrieve the module address from.</param>
        private static ConfigurationObject ConstructRealModule(ConfigurationObject moduleToAdd,
            byte moduleData)
        {
            moduleToAdd.Address = (byte)moduleData.TakeBits(0, 6);
            moduleToAdd.CaseNumber = Convert.ToByte(moduleData.IsBitSet(6));
            moduleToAdd.IsDouble = moduleData.IsBitSet(7);
            return moduleToAdd;
        }


        /// <summary>
        ///     Translates the hybrid presence list received from the device into a list of modules
        /// </summary>
        /// <param name="data">The data received from the device</param>
        /// <remarks>
        ///     <para> The specification of the hybrid presence list is in the cZAZ and vcZAZ manual. </para>
        /// </remarks>
        public static List<ConfigurationObject> TranslateHybridPresenceList(List<byte[]> data)
        {
            // Index 0 of each sector is never read. A byte of 0xFF or 0 means the slot is empty.
            var list = new List<ConfigurationObject>();

            //Virtual MWE1 modules
            for (int i = 1; i <= 8; i++)
            {
                if (data[0][i] != 0xFF && data[0][i] != 0)
                {
                    var module = ConfigurationObjectDatabase.GetModule<MWE_Model>();
                    module.ServiceStrategy = new StandardServiceStrategy();
                    list.Add(ConstructVirtualModule(module, data[0][i]));
                }
            }

            //Virtual WSM modules 
            for (int i = 9; i <= 16; i++)
            {
                if (data[0][i] != 0xFF && data[0][i] != 0)
                {
                    var module = ConfigurationObjectDatabase.GetModule<WSM_Model>();
                    module.ServiceStrategy = new StandardServiceStrategy();
                    list.Add(ConstructVirtualModule(module, data[0][i]));
                }
            }

            //Virtual SOLVATIX modules
            for (int i = 1; i <= 7; i++)
            {
                if (data[1][i] != 0xFF && data[1][i] != 0)
                {
                    var module = ConfigurationObjectDatabase.GetModule<ZSZ_SOLVATIX_Model>();
                    module.ServiceStrategy = new StandardServiceStrategy();
                    list.Add(ConstructVirtualModule(module, data[1][i]));
                }
            }

            //Zasilacz
            var moduleData = data[1][8];
            if (moduleData != 0xFF && moduleData != 0)
            {
                var module = ConfigurationObjectDatabase.GetModule<MWE_Model>();
                module.Name = "Zasilacz";
                module.ServiceStrategy = new StandardServiceStrategy();
                list.Add(ConstructRealModule(module, moduleData));
            }

            //Real NAD modules
            for (int i = 9; i <= 12; i++)
            {
                if (data[1][i] != 0xFF && data[1][i] != 0)
                {
                    ConfigurationObject module = ConfigurationObjectDatabase.GetModule<NAD_Model>();
                    module = ConstructRealModule(module, data[1][i]);
                    module.ServiceStrategy = new StandardServiceStrategy();
                    list.Add(module);
                }
            }
            

            //Front modules - if they exist
            for (int i = 16; i <= 17; i++)
            {
                if (data[1][i] != 0xFF && data[1][i] != 0)
                {
                    var module = ConfigurationObjectDatabase.GetModule<ZSZFront_Model>();
                    list.Add(ConstructRealModule(module, data[1][i]));
                }
            }
            return list;
        }

        /// <summary>
        ///     Translates the module list to the device structure
        /// </summary>
        public static List<byte[]> TranslateHybridPresenceList(List<Position> layout)
        {
            //cZAZ/vcZAZ has layout of 44 presence bytes for presence transfer
            //The bytes are divided into two sectors of 22
            //The 0 byte is unused
            int mwe1Starts = 0b00001;
            // Start indexes into the combined 44-byte array: MWE 1, WSM 9, SOLVATIX 23 (sector 3 byte
            // 1), MPW 30, NAD 31, front 38.
            int mwsStarts = 0b01001;
            int solvatixStarts = 0b10111;
            int nadStarts = 0b11111;
            int mpwStarts = 0b11110;
            int zszFront = 0b100110;

            // Unfilled slots stay 0, which the reader treats as empty.
            byte[] data = new byte[44];

            foreach (var module in layout)
            {
                // Each match advances its own index, so the order of modules of one type in the
                // layout sets their slot order. Types not listed here are skipped.
                if (module.Module == typeof(MWE_Model))
                    data[mwe1Starts++] = CalculateValue(module);
                else if (module.Module == typeof(WSM_Model))
                    data[mwsStarts++] = CalculateValue(module);
                else if (module.Module == typeof(ZSZ_SOLVATIX_Model))
                    data[solvatixStarts++] = CalculateValue(module);
                else if (module.Module == typeof(NAD_Model))
                    data[nadStarts++] = CalculateValue(module);
                else if (module.Module == typeof(MPW_Model))
                    data[mpwStarts++] = CalculateValue(module);
                else if (module.Module == typeof(ZSZFront_Model))
                    data[zszFront++] = CalculateValue(module);
            }

            // The first 22 bytes form sector 2 and the rest form sector 3, mirroring the read
            // order.
            return new List<byte[]>
                       {
                           data.Take(22).ToArray(),
                           data.Skip(22).ToArray()
                       };
        }

        /// <summary>
        ///     Sums up the bits of a byte to obtain its hybrid presence list value
        /// </summary>
        /// <param name="pos">The position which represents single module</param>
        /// <returns>The hybrid presence list value</returns>
        private static byte CalculateValue(Position pos)
        {
            var moduleCode = pos.Address;
            // Sets bit 6 when CaseNumber is above zero and bit 7 when IsDouble is true, the
            // reverse of the decoding above.
            moduleCode.ToggleBit(6, pos.CaseNumber > 0);
            moduleCode.ToggleBit(7, pos.IsDouble);

            return moduleCode;
        }
    }
}
