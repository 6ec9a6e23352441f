/*
 * Provides the shared steps that concrete configuration readers build on: loading a file as a
 * header line plus the remaining content, checking that content against a parsed Header, and
 * translating a loaded device tree into live state. Concrete readers implement the four Read entry
 * points, while the helpers here are static and keep no state between calls. Problems are reported
 * through Reporter. Load failures come back as empty strings, and integrity or translation
 * failures as false.
 */
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.FileHandlers.Models;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.FileHandlers.Reading
{
    /// <summary>
    /// Base class for device configuration file reading operations. 
    /// Base class implements algorythm for file expection, decryption, integrity check and deserialization.
    /// Implementation is left for specific cases to later upgrades and fixes.
    /// </summary>
    public abstract class ConfigurationReaderBase : IConfigurationReader
    {
        #region Abstract Methods

        public abstract ConfigurationObject Read(FileInfo sourceFile);

        public abstract Task<ConfigurationObject> ReadAsync(FileInfo sourceFile);

        public abstract bool ReadInto(FileInfo sourceFile, ConfigurationObject confObj);

        public abstract Task<bool> ReadIntoAsync(FileInfo sourceFile, ConfigurationObject confObj);

        #endregion Abstract Methods

        #region Protected Methods

        /// <summary>
        /// Verification of loaded file is performer in several steps - header exists, type is matching and decrypted content hash is unchanged.
        /// </summary>
        protected static bool CheckFileIntegrity<T>(string data, Header fileHeader)
        {
            // The header is rejected as soon as it has no file type, before its type, version and
            // hash are looked at.
            if (string.IsNullOrEmpty(fileHeader.FileType))
            {
                Reporter.StatusError("Nie udało sie wczytać konfiguracji, nieprawidłowy nagłówek pliku");
                Reporter.LogError("ConfigurationReader, invalid header.");

                return false;
            }

            // The stored type must equal the simple name of T, without namespace, and the
            // comparison is case-sensitive; e.g. T = ConfigurationObject needs FileType
            // "ConfigurationObject".
            if (string.Compare(typeof(T).Name, fileHeader.FileType) != 0)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Plik nie zawiera pełnej konfiguracji");
                Reporter.Log(LOG_ENTRY_TYPE.ERROR, "ConfigurationReader: Invalid saved object type: " + fileHeader.FileType);

                return false;
            }

            // The running assembly's version is the reference; an older file version is only
            // logged and does not fail the check.
            Version ixvonixVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // A null IxvoNixVersion from an unparseable header compares as smaller, so it is logged
            // too.
            if (fileHeader.IxvoNixVersion < ixvonixVersion)
            {
                Reporter.Log(LOG_ENTRY_TYPE.INFO, $"ConfigurationReader, input IxvoNix version: {fileHeader.IxvoNixVersion} current IxvoNix version: {ixvonixVersion}");
            }

            // The hash is checked last, over the data string passed in, so callers must pass the
            // same content the hash was made from.
            if (!Hashing.Verify(data, fileHeader.Hash))
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Plik uszkodzony");
                Reporter.Log(LOG_ENTRY_TYPE.ERROR, "FileReader: Invalid hash values.");

                return false;
            }
            return true;
        }

        /// <summary>
        /// Async twin of LoadFileHeaderAndContent with the same result shape and the same error
        /// handling.
        /// </summary>
        protected static async Task<(string, string)> LoadFileHeaderAndContentAsync(string filePath)
        {
            Reporter.Log(null, LOG_ENTRY_TYPE.INFO, "Configuration reader, reading file on path:" + filePath);

            try
            {
                // The first line is taken as the header and everything after it as content; for an
                // empty file ReadLine returns null, so the header part is null rather than empty.
                using (StreamReader reader = new StreamReader(File.OpenRead(filePath)))
                {
                    string headerLine = await reader.ReadLineAsync();
                    string content = await reader.ReadToEndAsync();

                    return (headerLine, content);
                }
            }
            catch (Exception ex)
            {
                Reporter.LogError("Error in configuration reader while trying to read file content", ex);
            }

            // Reached only after an exception, so callers see a failed read as an empty header and
            // empty content rather than as a thrown error.
            return (string.Empty, string.Empty);
        }

        protected static (string FileHeaderLine, string FileContent) LoadFileHeaderAndContent(string filePath)
        {
            Reporter.Log(null, LOG_ENTRY_TYPE.INFO, "Configuration reader, reading file on path:" + filePath);

            try
            {
                using (StreamReader reader = new StreamReader(File.OpenRead(filePath)))
                {
                    string headerLine = reader.ReadLine();
                    string content = reader.ReadToEnd();

                    return (headerLine, content);
                }
            }
            catch (Exception ex)
            {
                Reporter.LogError("Error in configuration reader while trying to read file content", ex);
            }

            return (string.Empty, string.Empty);
        }

        /// <summary>
        /// Translates the root device's basis into its state and marks it connected, then does the
        /// same for each direct child; deeper descendants are not visited here. If any step throws,
        /// devices already handled keep their new state and the method returns false.
        /// </summary>
        protected static bool TranslateAllBasises(ConfigurationObject device)
        {
            try
            {
                device.Translate(device.Basis);
                device.ChangeState(DEVICE_STATE.CONNECTED);

                foreach (var device2 in device.Children)
                {
                    device2.Translate(device2.Basis);
                    device2.ChangeState(DEVICE_STATE.CONNECTED);
                }
                return true;
            }
            catch (Exception ex)
            {
                Reporter.LogError("Error ", ex);
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                return false;
            }
        }

        #endregion
    }
}
