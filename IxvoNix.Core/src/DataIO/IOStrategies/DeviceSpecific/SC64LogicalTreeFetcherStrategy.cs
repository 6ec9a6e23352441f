/*
 * Builds the logical tree of an SC64 device. It looks up the device model for the connected type
 * and asks the device how many modules it holds. It then reads the ZSC flag from configuration
 * page 1 and reads the module list as type/address byte pairs. One module object per valid pair is
 * added as a child. Sniffer entries are dropped, each module's cassette number comes from its
 * address, and on ZSC devices children are added cassette by cassette in a fixed order. The
 * connection, parent links and ZSC flag are set last, even when no modules are reported.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.StatusReporter.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies.DeviceSpecific
{
    public class SC64LogicalTreeFetcherStrategy : MultiprocessorLogicalTreeFetcherStrategy
    {
        private const int NUMBER_OF_MODULES_IN_CASETTE_ZSC_14 = 64;
        private const int SC64_FRONT_IDENTIFICATOR = 20;
        private const int LOGICAL_POINTS_SNIFFER_ID = 99;

        public override async Task<MLGBase> FetchLogicalTreeAsync(DeviceConnection targetConnection, CancellationToken ct, IProgressReporter reporter)
        {
            // A mapped real id above zero wins; a result of 0 or less falls back to looking up the
            // connection's own DeviceTypeID.
            int deviceType = WorldWindowToRealDeviceMap.GetDeviceRealId(targetConnection.DeviceTypeID);
            MLGBase device = deviceType > 0 ? ConfigurationObjectDatabase.GetDevice(deviceType) : ConfigurationObjectDatabase.GetDevice(targetConnection.DeviceTypeID);

            // Any model other than SC64_MLG, including a null lookup result, is rejected before
            // the device is queried.
            if (!(device is SC64_MLG targetDevice)) throw new System.ArgumentException("Invalid incoming type in SC64LogicalTreeFetcherStrategy");
            reporter.ReportProgress(APPLICATION_STATUS.BUSY, "Pobieranie listy modułów");

            // The module count and the ZSC flag are read one after the other, both before the
            // module list.
            int numberOfModulesToRead = await FetchNumberOFModulesToRead(targetConnection, ct);
            bool isZSC_Device = await FetchDeviceConfigurationTypeInfo(targetConnection, ct);

            if (numberOfModulesToRead > 0)
            {
                int numberOfPagesToFetch = CalculateNumberOfPagesToFetch(numberOfModulesToRead);
                byte[] modulesData = await FetchModulesData(targetConnection, numberOfPagesToFetch, ct);
                // The bytes must split into whole type/address pairs; this also keeps index i + 1
                // inside the array in ExtractValidTypeAddressPairs.
                if (modulesData.Length % 2 == 1) throw new System.ArgumentException("DeviceConfigurationFetcher: The array size was not divisible by two");

                // Materialised once so the loop can index it.
                var typeAddressData = ExtractValidTypeAddressPairs(numberOfModulesToRead, modulesData).ToArray();
                var constructionData = new List<ConfigurationObject>(typeAddressData.Length);

                for (int i = 0; i < typeAddressData.Length; i++)
                {
                    // Entries of type 99 never become children.
                    if (typeAddressData[i].ModuleType != LOGICAL_POINTS_SNIFFER_ID)
                    {
                        var module = CreateModule(typeAddressData[i].ModuleType, typeAddressData[i].ModuleAddressInDevice, targetConnection);
                        // Integer division by 64: addresses 0–63 give cassette 0, 64–127 give 1,
                        // and 130 gives 2. It is set on every module, ZSC or not.
                        module.CaseNumber = (byte)(module.Address / NUMBER_OF_MODULES_IN_CASETTE_ZSC_14);
                        constructionData.Add(module);
                    }
                }

                if (isZSC_Device)
                {
                    // GroupBy keeps cassettes in the order their first module appears in the list,
                    // not sorted by cassette number.
                    var casettes = constructionData
                        .GroupBy(x => x.CaseNumber)
                        .ToArray();

                    foreach (var cassete in casettes)
                    {
                        var orderedObjectsInCassete = OrderModulesInCassette(cassete);
                        foreach (var obj in orderedObjectsInCassete)
                        {
                            targetDevice.AddChild(obj);
                        }
                    }
                }
                else
                {
                    // Without the ZSC flag, children keep the order the pairs arrived in.
                    foreach (var obj in constructionData)
                    {
                        targetDevice.AddChild(obj);
                    }
                }
            }
            // Runs after every child is added, and also when no modules were read.
            targetDevice.ReassignParentStatus();
            targetDevice.ChangeConnection(targetConnection);
            targetDevice.IsZSCDevice = isZSC_Device;

            reporter.ReportProgress(APPLICATION_STATUS.NORMAL, "Pobieranie struktury logicznej urządzenia zakończone");
            // device and targetDevice are the same object, so the returned model carries the new
            // children.
            return device;
        }

        /// <summary>
        /// Yields the non-front modules first, grouped by ascending ID and by descending address
        /// within each ID, then the front modules (ID 20) in their incoming order. Example (ID,
        /// address): (5,2), (20,9), (3,1), (5,4) come out as (3,1), (5,4), (5,2), (20,9). The input
        /// is enumerated twice.
        /// </summary>
        private IEnumerable<ConfigurationObject> OrderModulesInCassette(IEnumerable<ConfigurationObject> objectsInCassete)
        {
            var backObjs = objectsInCassete
                .Where(x => x.ID != SC64_FRONT_IDENTIFICATOR)
                .GroupBy(x => x.ID)
                .OrderBy(x => x.Key);
            foreach (var backObj in backObjs)
            {
                foreach (var obj in backObj.OrderByDescending(x => x.Address))
                {
                    yield return obj;
                }
            }
            var frontObjs = objectsInCassete
                .Where(x => x.ID == SC64_FRONT_IDENTIFICATOR);
            foreach (var frontObj in frontObjs)
            {
                yield return frontObj;
            }
        }

        /// <summary>
        /// Walks the bytes two at a time as (type, address) and yields pairs that are neither (0,0)
        /// nor (255,255). It stops once numberOfModulesToRead pairs have been yielded. Example:
        /// bytes 0,0,5,3,255,255,20,7 with a count of 2 give (5,3) and (20,7). Mixed pairs such as
        /// (0,7) or (255,0) are still yielded.
        /// </summary>
        private static IEnumerable<(byte ModuleType, byte ModuleAddressInDevice)> ExtractValidTypeAddressPairs(int numberOfModulesToRead, byte[] moduleData)
        {
            int yieldedModules = 0;
            for (int i = 0; i < moduleData.Length && yieldedModules < numberOfModulesToRead; i += 2)
            {
                var moduleType = moduleData[i];
                var moduleAddress = moduleData[i + 1];

                if (moduleType != 0 || moduleAddress != 0)
                {
                    if (moduleType != 255 || moduleAddress != 255)
                    {
                        yield return (moduleType, moduleAddress);
                        yieldedModules++;
                    }
                }
            }
        }

        /// <summary>
        /// An id the database does not know gives an UnknownModule, so each valid pair still yields
        /// a child. The cloned connection's device type and field id are set to the module's type
        /// and address.
        /// </summary>
        private ConfigurationObject CreateModule(byte moduleIdentificator, byte moduleAddress, DeviceConnection targetConnection)
        {
            ConfigurationObject module = ConfigurationObjectDatabase.GetModule(moduleIdentificator) ??
                ConfigurationObjectDatabase.GetModule<UnknownModule>();

            module.Address = moduleAddress;
            module.ChangeConnection(targetConnection.Clone());
            module.Connection.DeviceTypeID = moduleIdentificator;
            module.Connection.FieldID = moduleAddress;

            return module;
        }

        /// <summary>
        /// Reads configuration page 1 and reports bit 0 of reply byte 7; a missing reply throws
        /// rather than defaulting to false.
        /// </summary>
        private async Task<bool> FetchDeviceConfigurationTypeInfo(DeviceConnection targetConnection, CancellationToken ct)
        {
            byte[] q01 = targetConnection.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, 1);
            byte[] r01 = await targetConnection.ExchangeReadAsync(q01, REQUEST_TYPE.READ, ct) ?? throw new System.ArgumentException("Failed to receive configuration data from device");

            return (r01[7] & 0b00000001) == 0b00000001;
        }
    }
}
