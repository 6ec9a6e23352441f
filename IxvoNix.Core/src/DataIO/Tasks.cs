using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.Progress.Enums;
using PROTOCOL_TYPE = IxvoNix.Connect.Enums.PROTOCOL_TYPE;

namespace IxvoNix.Core.DataIO.IOTasks
{
    /// <summary>
    /// The device operations the screens start: ping and connection check, scan of a link for
    /// devices, fetch of a device's logical tree, fetch and write of a configuration and fetch of
    /// the modules' program versions. Each runs through the strategies the configuration object
    /// carries and leaves its outcome in the object's state.
    /// </summary>
    public static class Tasks
    {
        private const int CHECK_CONNECTION_TRIES = 5;
        private const int PING_TRIES = 3;
        private const int TALMEREN_DEVICE_TYPE_INDEX = 7;
        // Byte 16 of the whole Modbus TCP reply, as the first scan read it: the frame starts after
        // the reply's first five bytes, so this is the first byte of identification object 0.
        private const int MODBUS_DEVICE_TYPE_INDEX = 11;
        private const byte FIRST_MODBUS_SCAN_ADDRESS = 247;

        /// <summary>
        /// True when the device at the connection's address answers a who-is question.
        /// </summary>
        public static async Task<bool> PingAsync(DeviceConnection connection, CancellationToken ct)
        {
            return await AskWhoIsAsync(connection, ct, PING_TRIES) != null;
        }

        /// <summary>
        /// Pings the top of the object's hierarchy; when it does not answer, the whole hierarchy is
        /// disabled and false is returned.
        /// </summary>
        public static async Task<bool> CheckConnectionAsync(this ConfigurationObject confObj, CancellationToken ct)
        {
            ConfigurationObject target = confObj.GetHierarchyTop();
            try
            {
                for (int i = 0; i < CHECK_CONNECTION_TRIES; i++)
                {
                    ct.ThrowIfCancellationRequested();
                    if (await PingAsync(target.Connection, ct))
                    {
                        return true;
                    }
                }

                Reporter.Log(target, LOG_ENTRY_TYPE.ERROR, "Device did not respond to 09 request, connection lost");
                Reporter.StatusError("Utracono połączenie z urządzeniem");
                await target.Disable();
                return false;
            }
            catch (OperationCanceledException)
            {
                Reporter.Log(target, LOG_ENTRY_TYPE.ERROR, "Check connection operation cancelled");
                target.ChangeState(DEVICE_STATE.ERROR);
                throw;
            }
        }

        /// <summary>
        /// Asks every address of an open link and reports each device that answers, as a new
        /// connection with its address and device type. TALMEREN links are asked at 0..254, Modbus
        /// links at 247..254.
        /// </summary>
        public static async Task ScanForDevice(DeviceConnection connection, IProgress<DeviceConnection> progress, CancellationToken ct)
        {
            bool isTalmeren = connection.Info.Protocol == PROTOCOL_TYPE.TALMEREN;
            byte firstAddress = isTalmeren ? (byte)0 : FIRST_MODBUS_SCAN_ADDRESS;
            int deviceTypeIndex = isTalmeren ? TALMEREN_DEVICE_TYPE_INDEX : MODBUS_DEVICE_TYPE_INDEX;

            try
            {
                for (byte address = firstAddress; address < byte.MaxValue; address++)
                {
                    Reporter.Status(APPLICATION_STATUS.BUSY, $"Przeszukiwanie medium: {(int)((float)address / byte.MaxValue * 100f)}%");

                    var probe = connection.Clone();
                    probe.DeviceInterfaceAddress = address;
                    // The type is what the scan looks for, so it asks as type 0xFF, as the first scan did.
                    probe.ResolvedID = byte.MaxValue;
                    byte[] response = await AskWhoIsAsync(probe, ct, PING_TRIES);
                    if (response != null && response.Length > deviceTypeIndex)
                    {
                        probe.DeviceTypeID = response[deviceTypeIndex];
                        progress?.Report(probe);
                    }
                }

                Reporter.Log(LOG_ENTRY_TYPE.INFO, "All adresses asked, search ended");
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Operacja wyszukiwania zakończona");
            }
            catch (OperationCanceledException)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Anulowano operację wyszukiwania");
                Reporter.Log(LOG_ENTRY_TYPE.ERROR, "Search cancelled");
                throw;
            }
        }

        /// <summary>
        /// Builds the device the connection leads to, with its modules, and fetches its info. Null
        /// when no known device matches the connection's device type.
        /// </summary>
        public static async Task<MLGBase> FetchLogicalTreeAsync(DeviceConnection connection, CancellationToken ct)
        {
            // An initialised copy: SC-16, ATS-3 and SC-64 set their tree fetcher in Initialize.
            MLGBase prototype = connection == null ? null : ConfigurationObjectDatabase.GetDevice(connection.ResolvedID);
            if (prototype?.TreeFetcherStrategy == null)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"Could not find device of id {connection?.ResolvedID} or its tree fetcher strategy.");
                return null;
            }

            try
            {
                MLGBase device = await prototype.TreeFetcherStrategy.FetchLogicalTreeAsync(connection, ct, Reporter.Instance);
                if (device?.InfoStrategy != null)
                {
                    await device.InfoStrategy.FetchAsync(device, ct);
                }
                return device;
            }
            catch (OperationCanceledException)
            {
                Reporter.StatusError("Przerwano pobieranie konfiguracji");
                Reporter.Log(LOG_ENTRY_TYPE.ERROR, "Fetch operation cancelled");
                throw;
            }
            catch (Exception e)
            {
                Reporter.StatusError("Błąd w czasie pobierania drzewa logicznego urządzenia");
                Reporter.LogError("Error while fetching logical tree", e);
                throw;
            }
        }

        /// <summary>
        /// Reads the configuration and labels of the target and translates them into it. The target
        /// ends IN_SYNC on success and ERROR on failure; only a cancellation is thrown on.
        /// </summary>
        public static async Task FetchConfiguration(ConfigurationObject target, IProgressObserver observer, CancellationToken ct)
        {
            StartOperation(target, observer);
            try
            {
                target.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
                ct.ThrowIfCancellationRequested();
                Reporter.Status(APPLICATION_STATUS.BUSY, "Pobieranie konfiguracji: " + target.Name);
                Reporter.Log(target, LOG_ENTRY_TYPE.INFO, "Fetching targeted module configuration... " + target.Type.Name);

                if (target.ServiceStrategy != null)
                    await target.ServiceStrategy.PreFetch(target, ct);
                List<byte[]> configuration = await target.FetcherStrategy.FetchAllConfigurationAsync(target, ct, observer);
                List<byte[]> labels = await target.FetcherStrategy.FetchAllLabelsAsync(target, ct, observer);
                if (target.ServiceStrategy != null)
                    await target.ServiceStrategy.PostFetch(target, ct);

                if (configuration == null || labels == null)
                {
                    throw new InvalidDataException("Fetched config data or label data null");
                }

                if (target is MLGBase mlg && mlg.InfoStrategy != null)
                {
                    await mlg.InfoStrategy.FetchAsync(mlg, ct);
                }

                target.Translate(configuration.Concat(labels).ToList());
                target.ChangeState(DEVICE_STATE.IN_SYNC);
                observer?.SetStatus(OPERATION_STATUS.SUCCESSFULL);
            }
            catch (OperationCanceledException)
            {
                Reporter.StatusError("Przerwano pobieranie konfiguracji");
                Reporter.Log(target, LOG_ENTRY_TYPE.ERROR, "Fetch operation cancelled");
                FailOperation(target, observer);
                throw;
            }
            catch (Exception e)
            {
                Reporter.StatusError("Błąd w czasie pobierania konfiguracji urządzenia " + target.Name);
                Reporter.Log(target, LOG_ENTRY_TYPE.ERROR, "Exception while fetching configuration: " + e.Message, e);
                FailOperation(target, observer);
            }
        }

        /// <summary>
        /// Writes the configuration and labels of the target, with its device info for a device.
        /// The target ends IN_SYNC, its basis the written data, only when every write was confirmed;
        /// otherwise it ends in ERROR. Only a cancellation is thrown on.
        /// </summary>
        public static async Task WriteConfiguration(ConfigurationObject target, IProgressObserver observer, CancellationToken ct)
        {
            StartOperation(target, observer);
            try
            {
                // Any state other than CONNECTED is treated as out of sync before writing begins.
                if (target.State != DEVICE_STATE.CONNECTED)
                {
                    target.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
                }

                ct.ThrowIfCancellationRequested();
                Reporter.Status(APPLICATION_STATUS.BUSY, "Zapisywanie konfiguracji: " + target.Name);
                Reporter.Log(target, LOG_ENTRY_TYPE.INFO, "Started writing configuration to device: " + target.Name);

                // Taken before writing; it becomes the new basis only after all writes succeed.
                List<byte[]> newConfiguration = target.Translate();

                if (target is MLGBase mlg && mlg.InfoStrategy != null)
                {
                    await mlg.InfoStrategy.WriteAsync(mlg, ct);
                }

                if (target.ServiceStrategy != null)
                    await target.ServiceStrategy.PreWrite(target, ct);
                bool success = await target.WriterStrategy.WriteAllConfigurationAsync(target, ct, observer);
                success &= await target.WriterStrategy.WriteAllLabelsAsync(target, ct, observer);
                if (target.ServiceStrategy != null)
                    await target.ServiceStrategy.PostWrite(target, ct);

                if (!success)
                {
                    throw new InvalidOperationException("At least one configuration write request got no confirmation");
                }

                target.Basis = newConfiguration;
                target.ChangeState(DEVICE_STATE.IN_SYNC);
                observer?.SetStatus(OPERATION_STATUS.SUCCESSFULL);
                Reporter.Log(target, LOG_ENTRY_TYPE.INFO, "Successfully written configuration to device.");
            }
            catch (OperationCanceledException)
            {
                Reporter.StatusError("Przerwano zapisywanie konfiguracji");
                Reporter.Log(target, LOG_ENTRY_TYPE.ERROR, "Writing operation cancelled");
                FailOperation(target, observer);
                throw;
            }
            catch (Exception e)
            {
                Reporter.StatusError("Błąd w czasie zapisywania konfiguracji urządzenia " + target.Name);
                Reporter.Log(target, LOG_ENTRY_TYPE.ERROR, "Exception while writing configuration: " + e.Message, e);
                FailOperation(target, observer);
            }
        }

        /// <summary>
        /// Reads the program version of the object and of each module whose version is still
        /// unknown. Only TALMEREN devices answer the version question; on other links nothing is
        /// asked.
        /// </summary>
        public static async Task FetchProgramVersions(ConfigurationObject obj, CancellationToken ct)
        {
            foreach (var target in obj.Children.With(obj))
            {
                ct.ThrowIfCancellationRequested();
                if (target.Connection == null
                    || target.Connection.Info?.Protocol != PROTOCOL_TYPE.TALMEREN
                    || target.ProgramVersion != DateTime.MinValue)
                {
                    continue;
                }

                byte[] frame = target.Connection.CreateFrame(null, QUESTION_TYPE.PROGRAM_VER, 0);
                byte[] response = await target.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct, 3);
                DateTime? version = response != null ? TALMERENUtils.ParseProgramVersion(response) : null;
                if (version.HasValue)
                {
                    target.ProgramVersion = version.Value;
                }
                else
                {
                    Reporter.Log(target, LOG_ENTRY_TYPE.ERROR, "Program version fetch failed for " + target.Name);
                }
            }
        }

        private static async Task<byte[]> AskWhoIsAsync(DeviceConnection connection, CancellationToken ct, int tries)
        {
            if (connection == null)
                return null;

            byte[] frame = connection.CreateFrame(null, QUESTION_TYPE.SERIAL, 0);
            return await connection.ExchangeReadAsync(frame, REQUEST_TYPE.WHO_IS, ct, tries);
        }

        private static void StartOperation(ConfigurationObject target, IProgressObserver observer)
        {
            if (observer == null)
                return;
            observer.Target = target.Name;
            observer.SetStatus(OPERATION_STATUS.IN_PROGRESS);
        }

        private static void FailOperation(ConfigurationObject target, IProgressObserver observer)
        {
            target.ChangeState(DEVICE_STATE.ERROR);
            observer?.SetStatus(OPERATION_STATUS.FAULTED);
        }
    }
}
