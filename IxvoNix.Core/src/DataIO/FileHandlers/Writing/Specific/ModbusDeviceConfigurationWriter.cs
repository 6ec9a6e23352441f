/*
 * Writes Modbus device or module configurations to a file as ciphered text preceded by a plain
 * header line. For a device, the MLGBase and each of its child modules become
 * ModbusConfigurationInfoObject entries. The module's data strategy fills each entry's sector data
 * through a ModbusSectorsOfllineWriter. The whole ModbusConfigurationInfo is then serialized to
 * JSON and passed through StringUtils.CaesarCipher. Invalid arguments throw ArgumentException,
 * while file write failures are logged and return false.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Common.Library;

using Newtonsoft.Json;

using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.FileHandlers.Interfaces;
using IxvoNix.Core.DataIO.FileHandlers.Models;
using IxvoNix.Core.DataIO.FileHandlers.Writing.Services;
using IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionBank;

namespace IxvoNix.Core.DataIO.FileHandlers.Writing.Specific
{
    public class ModbusDeviceConfigurationWriter : IConfigurationWriter
    {
        public bool Write(ConfigurationObject device_conf, string targetFilePath)
        {
            // Bad input throws after setting the status error, instead of returning false as the
            // general-use writer does.
            if (device_conf is not MLGBase mlg_conf)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                throw new ArgumentException("Specified object is not MLG.");
            }

            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                throw new ArgumentException("Specified file path is null or empty.");
            }

            ModbusConfigurationInfo configurationInfo = ModbusConfigurationInfo.Create(mlg_conf);

            // The device itself also gets a module entry, stored in Device and kept separate from
            // the Children list.
            configurationInfo.Device = CreateConfigurationInfoFromModule(mlg_conf);

            // Child entries are added in the order Children yields them. A duplicate sector header
            // within one module throws from the sector writer and leaves this method, since only
            // the file write is guarded.
            foreach (ConfigurationObject module in mlg_conf.Children)
            {
                configurationInfo.Children.Add(CreateConfigurationInfoFromModule(module));
            }

            // The header below is built from this ciphered text, so its hash covers the text
            // exactly as written to disk.
            var serializedConent = SerializeAndHashContent(configurationInfo);

            // Devices implementing IContainsVersionDescription put their version description in
            // the header's description field; for others, it stays empty.
            string versionDescription = device_conf is IContainsVersionDescription versioned ? versioned.ConfigurationVersionDescription : string.Empty;

            string headerLine = FileHeaderWriter.CreateHeaderLine<ModbusConfigurationInfo>(serializedConent, mlg_conf.SerialNumber, mlg_conf.Type.Name, mlg_conf.ID, 0, "", versionDescription);

            return WriteContentsToFile(headerLine + serializedConent, targetFilePath);
        }

        /// <summary>
        /// This is not an async method, so validation and construction exceptions are thrown at the
        /// call, not stored in the returned task.
        /// </summary>
        public Task<bool> WriteAsync(ConfigurationObject device_conf, string targetFilePath)
        {
            if (device_conf is not MLGBase mlg_conf)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                throw new ArgumentException("Specified object is not MLG.");
            }

            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                throw new ArgumentException("Specified file path is null or empty.");
            }


            ModbusConfigurationInfo configurationInfo = ModbusConfigurationInfo.Create(mlg_conf);

            configurationInfo.Device = CreateConfigurationInfoFromModule(mlg_conf);

            foreach (ConfigurationObject module in mlg_conf.Children)
            {
                configurationInfo.Children.Add(CreateConfigurationInfoFromModule(module));
            }

            var serializedConent = SerializeAndHashContent(configurationInfo);

            string versionDescription = device_conf is IContainsVersionDescription versioned ? versioned.ConfigurationVersionDescription : string.Empty;

            string headerLine = FileHeaderWriter.CreateHeaderLine<ModbusConfigurationInfo>(serializedConent, mlg_conf.SerialNumber, mlg_conf.Type.Name, mlg_conf.ID, 0, "", versionDescription);
            
            return WriteContentsToFileAsync(headerLine + serializedConent, targetFilePath);
        }

        public bool WriteSingle(ConfigurationObject module, string targetFilePath)
        {
            // There is no MLGBase check here, so any module is accepted and only the path is
            // validated.
            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                throw new ArgumentException("Specified file path is null or empty.");
            }

            ModbusConfigurationInfoObject configurationInfo = CreateConfigurationInfoFromModule(module);

            var serializedConent = SerializeAndHashContent(configurationInfo);

            // The header's serial number is empty, version is 0, and name and description default
            // to empty.
            string headerLine = FileHeaderWriter.CreateHeaderLine<ModbusConfigurationInfoObject>(serializedConent, string.Empty, module.Type.Name, module.ID);
            return WriteContentsToFile(headerLine + serializedConent, targetFilePath);
        }

        public Task<bool> WriteSingleAsync(ConfigurationObject module, string targetFilePath)
        {
            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                throw new ArgumentException("Specified file path is null or empty.");
            }

            ModbusConfigurationInfoObject configurationInfo = CreateConfigurationInfoFromModule(module);

            var serializedConent = SerializeAndHashContent(configurationInfo);

            string headerLine = FileHeaderWriter.CreateHeaderLine<ModbusConfigurationInfoObject>(serializedConent, string.Empty, module.Type.Name, module.ID);
            return WriteContentsToFileAsync(headerLine + serializedConent, targetFilePath);
        }

        private ModbusConfigurationInfoObject CreateConfigurationInfoFromModule(ConfigurationObject module)
        {
            ModbusConfigurationInfoObject configurationInfo = ModbusConfigurationInfoObject.Create(module);
            // The sector writer wraps the entry's own Data dictionary, so sectors written by the
            // strategy land directly in configurationInfo.
            IOStrategies.Modbus.IModbusOfflineConfigurationWriter writer = new ModbusSectorsOfllineWriter(configurationInfo.Data);
            var strategy = DataStrategiesBank.Get(module);
            // The strategy that DataStrategiesBank.Get returns for the module fills the sectors
            // through the writer. A repeated sector header stops construction with
            // InvalidOperationException.
            strategy.ConstructOfflineConfiguration(writer, module);

            return configurationInfo;
        }

        private string SerializeAndHashContent<T>(T obj)
        {
            // No hash is taken here. The JSON is passed through StringUtils.CaesarCipher with the
            // fixed argument shown, and that text is both hashed into the header and written to
            // the file.
            return StringUtils.CaesarCipher(JsonConvert.SerializeObject(obj, JsonSettings.Get()), 786);
        }

        private bool WriteContentsToFile(string content, string targetFilePath)
        {
            try
            {
                // Create overwrites an existing file or makes a new one. FileShare.None blocks any
                // other open of the file while it is being written.
                FileMode fileMode = FileMode.Create;
                FileAccess fileAccess = FileAccess.Write;
                FileShare fileShare = FileShare.None;

                // A StreamWriter over a stream defaults to UTF-8 without a byte-order mark, and
                // disposing it flushes and closes the file stream.
                using (StreamWriter sw = new StreamWriter(File.Open(targetFilePath, fileMode, fileAccess, fileShare)))
                {
                    sw.Write(content);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The failure is only logged, with no status error, and returned as false.
                Reporter.LogError($"Failed to write content to file on path {targetFilePath}", ex);
                return false;
            }
        }

        private async Task<bool> WriteContentsToFileAsync(string content, string targetFilePath)
        {
            try
            {
                FileMode fileMode = FileMode.Create;
                FileAccess fileAccess = FileAccess.Write;
                FileShare fileShare = FileShare.None;

                using (StreamWriter sw = new StreamWriter(File.Open(targetFilePath, fileMode, fileAccess, fileShare)))
                {
                    await sw.WriteAsync(content);
                }
                return true;
            }
            catch (Exception ex)
            {
                Reporter.LogError($"Failed to write content to file on path {targetFilePath}", ex);
                return false;
            }
        }
    }
}
