/*
 * Serializes a device or a single module to JSON and saves it behind a one-line header that
 * ConfigurationReader later checks. Each public method checks its arguments and serializes with
 * JsonSettings.Get(). It then builds the header over the finished JSON with CreateHeaderLine,
 * prepends it, and writes the whole text through WriteToFile or WriteToFileAsync. Sync and async
 * methods are twins with the same checks and messages, and errors are reported through Reporter
 * and returned as false.
 */
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public class ConfigurationWriter
    {
        /// <summary>
        /// Saves a full device configuration. device_conf must be an MLGBase, so any other
        /// ConfigurationObject is rejected. The header carries the device's SerialNumber and Name.
        /// </summary>
        public static async Task<bool> WriteAsync(ConfigurationObject device_conf, string targetFilePath)
        {

            if (device_conf == null || !(device_conf is MLGBase))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteAsync)} parameter {nameof(device_conf)}" +
                   $" is null : {device_conf == null}, " +
                   $"is mlg : {device_conf is MLGBase} ");
                return false;
            }

            if (targetFilePath == null || string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteAsync)} parameter {nameof(targetFilePath)}" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}");
                return false;
            }

            try
            {
                var mlg = device_conf as MLGBase;

                string jsonString = JsonConvert.SerializeObject(new ConfigurationInfo(mlg), JsonSettings.Get()) ??
                    throw new ArgumentNullException("Configuration serialized to null");

                // The hash is taken over the JSON before concatenation; the reader splits off the
                // first line as the header and hashes the remainder, which is this same JSON.
                jsonString = CreateHeaderLine<ConfigurationInfo>(jsonString, mlg.SerialNumber, mlg.Name) + jsonString;

                return await WriteToFileAsync(jsonString, targetFilePath);
            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteAsync", ex);
                return false;
            }
        }

        /// <summary>
        /// Synchronous twin of WriteAsync; its log messages also name WriteAsync.
        /// </summary>
        public static bool Write(ConfigurationObject device_conf, string targetFilePath)
        {

            if (device_conf == null || !(device_conf is MLGBase))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteAsync)} parameter {nameof(device_conf)}" +
                   $" is null : {device_conf == null}, " +
                   $"is mlg : {device_conf is MLGBase} ");
                return false;
            }

            if (targetFilePath == null || string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteAsync)} parameter {nameof(targetFilePath)}" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}");
                return false;
            }

            try
            {
                var mlg = device_conf as MLGBase;

                string jsonString = JsonConvert.SerializeObject(new ConfigurationInfo(mlg), JsonSettings.Get()) ??
                    throw new ArgumentNullException("Configuration serialized to null");

                jsonString = CreateHeaderLine<ConfigurationInfo>(jsonString, mlg.SerialNumber, mlg.Name) + jsonString;

                return WriteToFile(jsonString, targetFilePath);
            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteAsync", ex);
                return false;
            }
        }

        public static async Task<bool> WriteSingleAsync(ConfigurationObject module_conf, string targetFilePath)
        {
            if (module_conf == null)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteSingleAsync)} parameter {nameof(module_conf)}" +
                    $" is null : {module_conf == null}");
                return false;
            }

            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteSingleAsync)} parameter {nameof(targetFilePath)}" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}");
                return false;
            }

            try
            {
                string jsonString = JsonConvert.SerializeObject(SingleConfig.Get(module_conf),
                    JsonSettings.Get()) ?? throw new ArgumentNullException("Configuration serialized to null");
                jsonString = CreateHeaderLine<SingleConfig>(jsonString, string.Empty, module_conf.Name) + jsonString;
                return await WriteToFileAsync(jsonString, targetFilePath);
            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się wyeksportować konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteSingleAsync", ex);
                return false;
            }
        }

        /// <summary>
        /// Synchronous twin of WriteSingleAsync; its log messages name WriteSingleAsync.
        /// </summary>
        public static bool WriteSingle(ConfigurationObject module_conf, string targetFilePath)
        {
            if (module_conf == null)
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteSingleAsync)} parameter {nameof(module_conf)}" +
                    $" is null : {module_conf == null}");
                return false;
            }

            if (string.IsNullOrEmpty(targetFilePath))
            {
                Reporter.StatusError("Błąd wewnętrzny aplikacji");
                Reporter.LogError($"In {nameof(WriteSingleAsync)} parameter {nameof(targetFilePath)}" +
                    $" is empty : {string.IsNullOrEmpty(targetFilePath)}");
                return false;
            }

            try
            {
                string jsonString = JsonConvert.SerializeObject(SingleConfig.Get(module_conf),
                    JsonSettings.Get()) ?? throw new ArgumentNullException("Configuration serialized to null");
                jsonString = CreateHeaderLine<SingleConfig>(jsonString, string.Empty, module_conf.Name) + jsonString;
                return WriteToFile(jsonString, targetFilePath);
            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się wyeksportować konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteSingleAsync", ex);
                return false;
            }
        }

        /// <summary>
        /// Truncate empties an existing file and Create makes a new one, so the file ends up
        /// holding only the new content. The text is encoded with Encoding.Default, whose code page
        /// depends on the runtime and system. Success is reported only after the stream is flushed
        /// and closed.
        /// </summary>
        private static async Task<bool> WriteToFileAsync(string content, string filePath)
        {
            try
            {
                var mode = File.Exists(filePath) ? FileMode.Truncate : FileMode.Create;

                using (FileStream writer = File.Open(filePath, mode, FileAccess.ReadWrite))
                {
                    var bytes = Encoding.Default.GetBytes(content);
                    await writer.WriteAsync(bytes, 0, bytes.Length);
                    await writer.FlushAsync();
                }

                Reporter.Status(APPLICATION_STATUS.NORMAL, "Konfiguracja została zapisana w: " + filePath);
                Reporter.Log(LOG_ENTRY_TYPE.INFO, "Configuration saved to file: " + filePath);

                return true;
            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteToFileAsync", ex);
                return false;
            }
        }

        /// <summary>
        /// Synchronous twin of WriteToFileAsync, with the same mode choice, encoding and messages.
        /// </summary>
        private static bool WriteToFile(string content, string filePath)
        {
            try
            {
                var mode = File.Exists(filePath) ? FileMode.Truncate : FileMode.Create;

                using (FileStream writer = File.Open(filePath, mode, FileAccess.ReadWrite))
                {
                    var bytes = Encoding.Default.GetBytes(content);
                    writer.Write(bytes, 0, bytes.Length);
                    writer.Flush();
                }

                Reporter.Status(APPLICATION_STATUS.NORMAL, "Konfiguracja została zapisana w: " + filePath);
                Reporter.Log(LOG_ENTRY_TYPE.INFO, "Configuration saved to file: " + filePath);

                return true;
            }
            catch (Exception ex)
            {
                Reporter.StatusError("Nie udało się zapisać konfiguracji do pliku");
                Reporter.LogError("Error while writing config in WriteToFileAsync", ex);
                return false;
            }
        }

        /// <summary>
        /// Builds 'TypeName | version | hash | serial | target |' plus a newline, with the version
        /// taken from the entry assembly. The field order must match the match indexes in
        /// ConfigurationReader.ParseHeader, and a value containing spaces is cut there to its last
        /// word.
        /// </summary>
        private static string CreateHeaderLine<T>(string data, string deviceSerialNumber, string targetType)
        {
            var hash = Hashing.Get(data);

            var version = Assembly.GetEntryAssembly().GetName().Version;

            return $"{typeof(T).Name} | {version} | {hash} | {deviceSerialNumber} | {targetType} |\n";
        }
    }
}
