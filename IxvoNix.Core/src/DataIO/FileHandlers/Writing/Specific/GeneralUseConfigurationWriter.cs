/*
 * Writes a device or single-module configuration as JSON text to a file, preceded by a header line
 * from FileHeaderWriter. The device overloads accept only an MLGBase and serialize a
 * ConfigurationInfo built from it. The single overloads accept any non-null ConfigurationObject
 * and serialize what SingleConfig.Get returns for it. Each failure handled here, whether from
 * input checks, serialization or file I/O, is reported through Reporter and turned into a false
 * result rather than thrown. Each sync/async pair differs only in its file write helper, and the
 * device pair also differs in the header name field.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.FileHandlers.Interfaces;

namespace IxvoNix.Core.DataIO.FileHandlers.Writing.Specific
{
    public class GeneralUseConfigurationWriter : IConfigurationWriter
    {
        public bool Write(ConfigurationObject device_conf, string targetFilePath)
        {
            // The pattern match also rejects null, since null is never an MLGBase. The log line
            // records which of the two cases occurred.
            if (device_conf is not MLGBase mlg_conf)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteAsync parameter device_conf" +
                    $" is null : {device_conf == null}, " +
                    $"is mlg : {device_conf is MLGBase} ", null);
                return false;
            }
            // Null and empty paths both return false here. A whitespace-only path passes this
            // check, makes File.Open throw inside WriteToFile, and ends as false through that
            // helper's catch.
            if (targetFilePath == null || string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteAsync parameter targetFilePath" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}", null);
                return false;
            }
            try
            {
                // SerializeObject returns a string. The ?? throw guards only a null result, and
                // that exception reaches the catch below like any other serialization error.
                string serialized = JsonConvert.SerializeObject(
                                    new ConfigurationInfo(mlg_conf),
                                    JsonSettings.Get())
                                    ?? throw new ArgumentNullException("Configuration serialized to null");

                // The header is built from the serialized text, evaluated before this
                // reassignment, so its hash covers exactly the JSON that follows it. Version is 0,
                // and the device name fills the header's name field.
                serialized = FileHeaderWriter.CreateHeaderLine<ConfigurationInfo>(serialized, mlg_conf.SerialNumber, mlg_conf.Type.Name, mlg_conf.ID, 0, mlg_conf.Name) + serialized;

                return WriteToFile(serialized, targetFilePath);
            }
            catch (Exception ex)
            {
                // Reached for serialization or header errors. File errors are caught inside
                // WriteToFile, which reports them with its own messages.
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteAsync", ex);
                return false;
            }
        }

        public async Task<bool> WriteAsync(ConfigurationObject device_conf, string targetFilePath)
        {
            if (device_conf is not MLGBase mlg_conf)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteAsync parameter device_conf" +
                    $" is null : {device_conf == null}, " +
                    $"is mlg : {device_conf is MLGBase} ", null);
                return false;
            }
            if (targetFilePath == null || string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteAsync parameter targetFilePath" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}", null);
                return false;
            }
            try
            {
                string serialized = JsonConvert.SerializeObject(
                                    new ConfigurationInfo(mlg_conf),
                                    JsonSettings.Get())
                                    ?? throw new ArgumentNullException("Configuration serialized to null");


                // Unlike Write, no name argument is given, so the header's name field is the
                // default empty string.
                serialized = FileHeaderWriter.CreateHeaderLine<ConfigurationInfo>(serialized, mlg_conf.SerialNumber, mlg_conf.Type.Name, mlg_conf.ID) + serialized;

                // The await is inside the try, so any exception from the awaited task also ends in
                // the catch below. WriteToFileAsync, however, already turns its own errors into
                // false.
                return await WriteToFileAsync(serialized, targetFilePath);

            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteAsync", ex);
                return false;
            }
        }

        public bool WriteSingle(ConfigurationObject module_conf, string targetFilePath)
        {
            // Any configuration object is accepted here; there is no MLGBase requirement as in
            // Write.
            if (module_conf == null)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteSingleAsync parameter module_conf" +
                    $" is null : {module_conf == null}", null);
                return false;
            }
            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteSingleAsync parameter targetFilePath" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}", null);
                return false;
            }
            try
            {
                // The value returned by SingleConfig.Get for the module is serialized, not the
                // module object itself.
                string serialized = JsonConvert.SerializeObject(
                                    SingleConfig.Get(module_conf),
                                    JsonSettings.Get())
                                    ?? throw new ArgumentNullException("Configuration serialized to null");


                // The serial number field is passed as empty, version is 0, and name and
                // description use their empty defaults.
                serialized = FileHeaderWriter.CreateHeaderLine<SingleConfig>(serialized, string.Empty, module_conf.Type.Name, module_conf.ID) + serialized;

                return WriteToFile(serialized, targetFilePath);

            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się wyeksportować konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteSingleAsync", ex);
                return false;
            }
        }

        public async Task<bool> WriteSingleAsync(ConfigurationObject module_conf, string targetFilePath)
        {
            if (module_conf == null)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteSingleAsync parameter module_conf" +
                    $" is null : {module_conf == null}", null);
                return false;
            }
            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError("In WriteSingleAsync parameter targetFilePath" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}", null);
                return false;
            }
            try
            {
                string serialized = JsonConvert.SerializeObject(
                                    SingleConfig.Get(module_conf),
                                    JsonSettings.Get())
                                    ?? throw new ArgumentNullException("Configuration serialized to null");


                serialized = FileHeaderWriter.CreateHeaderLine<SingleConfig>(serialized, string.Empty, module_conf.Type.Name, module_conf.ID) + serialized;

                return await WriteToFileAsync(serialized, targetFilePath);

            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się wyeksportować konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteSingleAsync", ex);
                return false;
            }
        }

        private static async Task<bool> WriteToFileAsync(string content, string filePath)
        {
            try
            {
                // An existing file is truncated and reused; otherwise CreateNew makes a new one.
                // Either way, the file ends up holding only the new content.
                FileMode openMode = File.Exists(filePath) ? FileMode.Truncate : FileMode.CreateNew;
                using (var writer = File.Open(filePath, openMode, FileAccess.ReadWrite))
                {
                    // Bytes come from Encoding.Default, so the text encoding follows the runtime's
                    // default. GetBytes writes no byte-order mark.
                    byte[] arr = Encoding.Default.GetBytes(content);
                    await writer.WriteAsync(arr, 0, arr.Length);
                    await writer.FlushAsync();
                }
                // Success is reported to both the status line and the log, with the target path.
                Reporter.Status(APPLICATION_STATUS.NORMAL, $"Konfiguracja została zapisana w: {filePath}");
                Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Configuration saved to file: {filePath}", null);
                return true;
            }
            catch (Exception ex)
            {
                // Open and write errors end here, such as a missing parent directory or denied
                // access, and become a false result.
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config", ex);
                return false;
            }
        }

        private static bool WriteToFile(string content, string filePath)
        {
            try
            {
                // Same open rule as the async helper: an existing file is truncated, and a missing
                // one is created.
                FileMode openMode = File.Exists(filePath) ? FileMode.Truncate : FileMode.CreateNew;
                using (var writer = File.Open(filePath, openMode, FileAccess.ReadWrite))
                {
                    byte[] arr = Encoding.Default.GetBytes(content);
                    // The whole buffer is written in one call. The using block closes the file
                    // even if Write throws, and the catch then reports the failure.
                    writer.Write(arr, 0, arr.Length);
                    writer.Flush();
                }
                Reporter.Status(APPLICATION_STATUS.NORMAL, $"Konfiguracja została zapisana w: {filePath}");
                Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Configuration saved to file: {filePath}", null);
                return true;
            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config", ex);
                return false;
            }
        }
    }
}
