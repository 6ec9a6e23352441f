/*
 * Builds the logical tree of a multiprocessor device by asking the device which modules it holds.
 * FetchLogicalTreeAsync takes the device model from the database and reads the module count with
 * one presence query. It then works out how many presence pages to read, collects their data and
 * turns each two-byte pair into a child module. If the count query gets no reply, the fetch
 * throws. A page query that gets no reply is skipped and adds no pairs.
 */
using Common.Library;

using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.StatusReporter.Interfaces;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class MultiprocessorLogicalTreeFetcherStrategy : ILogicalTreeFetcherStrategy
    {
        private const int NUMBER_OF_FETCH_RETRIES = 4;
        private const int LOGICAL_POINTS_SNIFFER_ID = 99;

        public virtual async Task<MLGBase> FetchLogicalTreeAsync(DataIO.Connection.DeviceConnection targetConnection, CancellationToken ct, IProgressReporter reporter)
        {
            var realID = WorldWindowToRealDeviceMap.GetDeviceRealId(targetConnection.DeviceTypeID);
            // A mapped real ID above zero selects the model; a value of zero or less falls back to
            // the connection's own device type ID.
            MLGBase device = realID > 0 ? ConfigurationObjectDatabase.GetDevice(realID) : ConfigurationObjectDatabase.GetDevice(targetConnection.DeviceTypeID);

            reporter.ReportProgress(APPLICATION_STATUS.BUSY, "Pobieranie listy modułów");

            var numberOfModulesToRead = await FetchNumberOFModulesToRead(targetConnection, ct);

            if (numberOfModulesToRead > 0)
            {
                var pagesToFetch = CalculateNumberOfPagesToFetch(numberOfModulesToRead);
                var modulesDataRead = await FetchModulesData(targetConnection, pagesToFetch, ct);

                if (modulesDataRead.Length % 2 == 1)
                {
                    throw new ArgumentException("DeviceConfigurationFetcher: The array size was not divisible by two");
                }

                // Each pair is read as module ID followed by address. The loop also stops once the
                // device holds as many children as the device reported, so any pairs after that
                // are ignored. With a count of zero, no pages are read and no children are added.
                for (int i = 0; i < modulesDataRead.Length && device.Children.Count < numberOfModulesToRead; i += 2)
                {
                    // Empty (0x0000) pairs, erased (0xFFFF) pairs, the sniffer ID and IDs that
                    // have no module in the database are all skipped without adding a child.
                    if (modulesDataRead[i] == 0x00 && modulesDataRead[i + 1] == 0x00)
                    {
                        continue;
                    }

                    if (modulesDataRead[i] == 0xFF && modulesDataRead[i + 1] == 0xFF)
                    {
                        continue;
                    }

                    byte moduleId = modulesDataRead[i];
                    byte address = modulesDataRead[i + 1];

                    if (moduleId == LOGICAL_POINTS_SNIFFER_ID)
                    {
                        continue;
                    }

                    var newModule = ConfigurationObjectDatabase.GetModule((int)moduleId);
                    if (newModule == null)
                    {
                        continue;
                    }

                    newModule.Address = address;
                    // Each module gets its own clone of the connection, retargeted with the module
                    // ID as its device type and the address as its field ID. The device itself
                    // takes the original connection further down.
                    newModule.ChangeConnection(targetConnection.Clone());
                    newModule.Connection.DeviceTypeID = moduleId;
                    newModule.Connection.FieldID = address;
                    device.Children.Add(newModule);
                }
            }

            device.ReassignParentStatus();
            device.ChangeConnection(targetConnection);

            reporter.ReportProgress(APPLICATION_STATUS.NORMAL, "Pobieranie struktury logicznej urządzenia zakończone");

            return device;
        }

        protected async Task<int> FetchNumberOFModulesToRead(DataIO.Connection.DeviceConnection targetConnection, CancellationToken ct)
        {
            var askFrame = targetConnection.CreateFrame(null, QUESTION_TYPE.PRESENCE);
            var response = await targetConnection.ExchangeReadAsync(askFrame, REQUEST_TYPE.READ, ct, NUMBER_OF_FETCH_RETRIES);
            if (response == null)
            {
                Reporter.StatusError("Nie otrzymano odpowiedzi z urządzenia");
                throw new InvalidOperationException($"In MultiprocessorLogicalTreeFetcherStrategy ,did not receive answer from {targetConnection.TargetName} for ask {BitConverter.ToString(askFrame)}");
            }
            // The count is the single byte at index 22 of the reply, so it can range from 0 to
            // 255.
            byte result = response[22];
            return result;
        }

        protected int CalculateNumberOfPagesToFetch(int numberOfModulesToRead)
        {
            // Seven modules fit on a page, so the count is divided by seven and rounded up, then
            // made even and held within 2 to 128. For 14 modules, Math.Ceiling(2.0) gives 2, which
            // is already even and in range.
            return (MathUtils.ToEven((int)Math.Ceiling(numberOfModulesToRead / 7.0)).LimitToRange(2, 128));
        }

        protected async Task<byte[]> FetchModulesData(DataIO.Connection.DeviceConnection targetConnection, int pagesToFetch, CancellationToken ct)
        {
            var moduleData = new List<byte>();
            for (byte i = 0; i < pagesToFetch; i++)
            {
                var askFrame = targetConnection.CreateFrame(null, QUESTION_TYPE.PRESENCE, i);
                var response = await targetConnection.ExchangeReadAsync(askFrame, REQUEST_TYPE.READ, ct, NUMBER_OF_FETCH_RETRIES);
                if (response != null)
                {
                    moduleData.AddRange(response.GetActualData(7, 15));
                }
            }
            return moduleData.ToArray();
        }
    }
}
