/*
 * Reads configuration files made of one header line followed by a JSON body, checks them and
 * applies them to the device model. Each public read loads the header and body together and passes
 * them to CheckFileIntegrity. That method compares the header's type name with the expected model
 * type and verifies the header hash against the body, after which the body is deserialized with
 * Json.NET. ReadAsync builds a new device from the database and fills it with modules,
 * ReadIntoAsync overwrites the data of an existing device and its children, and ReadSingleAsync
 * imports one module's configuration. Full reads end in TranslateAllBasises, and most failures are
 * reported through Reporter and turned into null or false.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.FileHandlers.Models;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public class ConfigurationReader
    {
        /// <summary>
        /// These are indexes into the regex match collection, not group numbers: each header field
        /// is its own match with its value in capture group 1, so field N is matches[N].Groups[1].
        /// </summary>
        private const int FILE_TYPE_GROUP_NUMBER = 0;
        private const int IXVONIX_VERSION_GROUP_NUMBER = 1;
        private const int HASH_VALUE_GROUP_NUMBER = 2;
        private const int SERIAL_NUMBER_GROUP_NUMBER = 3;
        private const int TARGET_TYPE_GROUP_NUMBER = 4;
        private const string CONFIGURATION_FILE_HEADER_PATTERN = @"(\S*) \|";
        /// <summary>
        /// Device IDs for which ReadAsync and ParseDataIntoConfiguration mark every loaded child as
        /// virtual.
        /// </summary>
        private const int SC16_IDENTIFICATOR = 53;
        private const int ATS3_IDENTIFICATOR = 54;

        /// <summary>
        /// Builds a new device from the file. The steps run in a fixed order (existence, load,
        /// integrity, deserialization, device lookup, modules, translation), and the first failing
        /// step returns null. A module whose type is unknown or whose checksum fails is left out
        /// while the rest still load.
        /// </summary>
        public static async Task<ConfigurationObject> ReadAsync(FileInfo sourceFile)
        {

            if (!sourceFile.Exists)
            {
                Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
                Reporter.LogError($"In {nameof(ReadAsync)} invalid file path: {sourceFile}");
                return null;
            }

            var fileNameAndContent = await LoadFileHeaderAndContentAsync(sourceFile.FullName);
            var headerLine = fileNameAndContent.Item1;
            var content = fileNameAndContent.Item2;

            // An empty file gives a null header and a read exception gives empty strings, so both
            // cases end here.
            if (string.IsNullOrEmpty(headerLine) || string.IsNullOrEmpty(content))
            {
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                Reporter.LogError("In ReadAsync could not load file content");
                return null;
            }

            if (!CheckFileIntegrity<ConfigurationInfo>(content, headerLine))
            {
                return null;
            }

            var configurationFromFile = DeserializeContent<ConfigurationInfo>(content);

            if (configurationFromFile == null)
            {
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                return null;
            }

            // read device and part of the tree
            MLGBase device = GetDeviceFromFileConfig(configurationFromFile);

            if (device == null)
            {
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                return null;
            }

            // Children the database copy already carries are dropped, so the tree holds only
            // modules read from the file.
            device.Children.Clear();
            bool isDeviceSingleProcessor = device.ID == SC16_IDENTIFICATOR || device.ID == ATS3_IDENTIFICATOR;

            foreach (var fileChild in configurationFromFile.Children)
            {
                ConfigurationObject confObject = ParseDataIntoNewModules(fileChild);
                if (confObject != null)
                {
                    // The same flag goes on each module; for example, a device with ID 53 gets all
                    // its modules marked virtual.
                    confObject.IsVirtual = isDeviceSingleProcessor;
                    device.AddChild(confObject);
                }
            }

            device.ReassignParentStatus();
            // If translation throws, null is returned, so FilePath below is set only when every
            // step succeeded.
            if (!TranslateAllBasises(device))
            {
                return null;
            }

            device.FilePath = sourceFile.FullName;
            return device;
        }

        /// <summary>
        /// Overwrites the data of an existing device and its children from a file instead of
        /// creating new objects. The file must have as many modules as the target, and every module
        /// checksum must pass before anything is changed. After that, Basis, MetaData and
        /// properties are copied onto the existing objects and all of them are translated again.
        /// </summary>
        public static async Task<bool> ReadIntoAsync(FileInfo sourceFile, MLGBase parentTargetObject)
        {

            if (!sourceFile.Exists)
            {
                Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
                Reporter.LogError($"In {nameof(ReadIntoAsync)} invalid file path: {sourceFile}");
                return false;
            }

            var fileNameAndContent = await LoadFileHeaderAndContentAsync(sourceFile.FullName);
            var headerLine = fileNameAndContent.Item1;
            var content = fileNameAndContent.Item2;

            if (!CheckFileIntegrity<ConfigurationInfo>(content, headerLine))
            {
                return false;
            }

            var configurationFromFile = DeserializeContent<ConfigurationInfo>(content);

            if (configurationFromFile == null)
            {
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                return false;
            }

            // Runs before ParseDataIntoConfiguration, so a mismatched file leaves the target
            // untouched.
            if (!CanParseDataInto(configurationFromFile, parentTargetObject))
            {
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                Reporter.LogError("Cannot parse data into configuration!");
                return false;
            }

            ParseDataIntoConfiguration(configurationFromFile, parentTargetObject);
            return TranslateAllBasises(parentTargetObject);
        }

        /// <summary>
        /// Imports one module's configuration from a file whose header type is SingleConfig. The
        /// file is compared with the module's current configuration from SingleConfig.Get and is
        /// inserted into confObj only when ValidateSingleConfig accepts it.
        /// </summary>
        public static async Task<bool> ReadSingleAsync(FileInfo sourceFile, ConfigurationObject confObj)
        {
            if (!sourceFile.Exists)
            {
                Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
                Reporter.LogError($"In {nameof(ReadSingleAsync)} invalid file path: {sourceFile}");
                return false;
            }

            var fileNameAndContent = await LoadFileHeaderAndContentAsync(sourceFile.FullName);
            var headerLine = fileNameAndContent.Item1;
            var content = fileNameAndContent.Item2;

            if (!CheckFileIntegrity<SingleConfig>(content, headerLine))
            {
                return false;
            }

            var configurationFromFile = DeserializeContent<SingleConfig>(content);
            if (configurationFromFile == null)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Nie udało się zaimportować konfiguracji z pliku");
                return false;
            }

            if (ValidateSingleConfig(SingleConfig.Get(confObj), configurationFromFile))
            {
                SingleConfig.Insert(configurationFromFile, confObj);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads only the first line. A missing file gives an empty header instead of null.
        /// </summary>
        public static async Task<Models.Header> ReadHeaderAsync(FileInfo file)
        {
            if (string.IsNullOrEmpty(file.FullName) || !file.Exists)
            {
                Reporter.LogError("Configuration reader, Choosen path does not exist: " + file.FullName);
                return new Models.Header();
            }

            // A null first line from an empty file is turned into an empty string in ParseHeader,
            // which then returns a header with an empty FileType.
            return ParseHeader(await LoadFileHeaderAsync(file.FullName));
        }

        private static Models.Header ParseHeader(string headerLine)
        {
            Regex regex = new Regex(CONFIGURATION_FILE_HEADER_PATTERN);
            MatchCollection matches = regex.Matches(headerLine ?? string.Empty);

            return new Header
            {
                FileType = matches.Count > 0 ? matches[FILE_TYPE_GROUP_NUMBER].Groups[1].Value : string.Empty,
                IxvoNixVersion = matches.Count > 1 ? ParseIxvonixVersion(matches[IXVONIX_VERSION_GROUP_NUMBER].Groups[1].Value) : null,
                Hash = matches.Count > 2 ? matches[HASH_VALUE_GROUP_NUMBER].Groups[1].Value : string.Empty,
                SerialNumber = matches.Count > 3 ? matches[SERIAL_NUMBER_GROUP_NUMBER].Groups[1].Value : string.Empty,
                TargetType = matches.Count > 4 ? matches[TARGET_TYPE_GROUP_NUMBER].Groups[1].Value : string.Empty
            };
        }

        /// <summary>
        /// Returns null for text that Version.TryParse rejects, such as an empty field or '1',
        /// which lacks the required minor part.
        /// </summary>
        private static Version ParseIxvonixVersion(string matchedString)
        {
            if (Version.TryParse(matchedString, out Version result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Checks only module counts and checksums, not module types, and returns false at the
        /// first failing module before any data is copied.
        /// </summary>
        private static bool CanParseDataInto(ConfigurationInfo configurationFromFile, MLGBase parentTargetObject)
        {
            // at first check if new module can be incorporated into existing device
            if (configurationFromFile.Children.Count != parentTargetObject.Children.Count)
            {
                Reporter.LogError("Modules count different in file config and program config");
                return false;
            }

            foreach (var child in configurationFromFile.Children)
            {
                if (!CheckSum32.Check(child.Basis, child.Checksum))
                {
                    Reporter.LogError("Checksum check failed");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the device's Basis and MetaData, then pairs existing children with file children
        /// after sorting both by type name. This way a file whose modules are in a different order
        /// still maps each one to a module of the same type. OrderBy is stable, so several modules
        /// of one type keep their relative order. Properties are read by position: 0 is the
        /// address, 1 the case number, 2 the double flag and 3 the program version.
        /// </summary>
        private static void ParseDataIntoConfiguration(ConfigurationInfo configurationFromFile, ConfigurationObject parentTargetObject)
        {
            parentTargetObject.Basis = configurationFromFile.Device.Basis;
            parentTargetObject.MetaData = configurationFromFile.Device.MetaData;

            var configChildren = parentTargetObject.Children.OrderBy(x => x.Type.Name);
            var inputChildren = configurationFromFile.Children.OrderBy(x => x.Type.Name);
            bool isDeviceSingleProcessor = parentTargetObject.ID == SC16_IDENTIFICATOR || parentTargetObject.ID == ATS3_IDENTIFICATOR;

            ForEach.Double(configChildren, inputChildren, (child, childData) =>
            {
                child.Basis = childData.Basis;
                child.MetaData = childData.MetaData;
                child.IsVirtual = isDeviceSingleProcessor;
                if (childData.Properties != null)
                {
                    Property property;
                    if ((property = childData.Properties.ElementAtOrDefault(0)) != null)
                    {
                        // Convert.ToByte throws OverflowException for values above 255, and that
                        // exception propagates out of ReadIntoAsync.
                        child.Address = Convert.ToByte(property.Value);
                    }
                    if ((property = childData.Properties.ElementAtOrDefault(1)) != null)
                    {
                        child.CaseNumber = Convert.ToByte(property.Value);
                    }
                    if ((property = childData.Properties.ElementAtOrDefault(2)) != null)
                    {
                        child.IsDouble = Convert.ToBoolean(property.Value);
                    }
                    if ((property = childData.Properties.ElementAtOrDefault(3)) != null)
                    {
                        // This is an unboxing cast, so Value must already hold a DateTime; any
                        // other type throws InvalidCastException.
                        child.ProgramVersion = (DateTime)property.Value;
                    }
                }
            });
        }

        /// <summary>
        /// Order matters. A header without a type name fails first. The type name must then equal
        /// T's simple name exactly, so a SingleConfig file cannot be read as a ConfigurationInfo.
        /// An older file version is only logged. Finally the body, which is the JSON the writer
        /// hashed before prepending the header, must verify against the header hash.
        /// </summary>
        private static bool CheckFileIntegrity<T>(string data, string headerLine)
        {

            Models.Header header = ParseHeader(headerLine);

            if (string.IsNullOrEmpty(header.FileType))
            {
                Reporter.StatusError("Nie udało sie wczytać konfiguracji, nieprawidłowy nagłówek pliku");
                Reporter.LogError("ConfigurationReader, invalid header " + headerLine);
                return false;
            }

            if (string.Compare(typeof(T).Name, header.FileType) != 0)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Plik nie zawiera pełnej konfiguracji");
                Reporter.Log(null, LOG_ENTRY_TYPE.ERROR,
                    $"ConfigurationReader: Invalid saved object type: {header.FileType}");
                return false;
            }

            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            if (header.IxvoNixVersion < currentVersion)
                Reporter.Log(null, LOG_ENTRY_TYPE.INFO,
                    $"ConfigurationReader, input IxvoNix version: {header.IxvoNixVersion} current IxvoNix version: {currentVersion}");

            if (!Hashing.Verify(data, header.Hash))
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Plik uszkodzony");
                Reporter.Log(null, LOG_ENTRY_TYPE.ERROR, "FileReader: Invalid hash values.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the first line as the header and everything after it as the body from one stream.
        /// An empty file gives a null header. Any exception, such as a missing or locked file, is
        /// logged and gives two empty strings, which callers treat as a failed read.
        /// </summary>
        private static async Task<(string, string)> LoadFileHeaderAndContentAsync(string filePath)
        {
            Reporter.Log(null, LOG_ENTRY_TYPE.INFO, "Configuration reader, reading file on path:" + filePath);
            try
            {
                using (StreamReader reader = new StreamReader(File.OpenRead(filePath)))
                {
                    var headerLine = await reader.ReadLineAsync();
                    var content = await reader.ReadToEndAsync();
                    return (headerLine, content);
                }

            }
            catch (Exception ex)
            {
                Reporter.LogError("Error in configuration reader while trying to read file content", ex);
                return (string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// On error, the empty string makes ParseHeader produce an empty header.
        /// </summary>
        private static async Task<string> LoadFileHeaderAsync(string filePath)
        {

            try
            {
                using (StreamReader reader = new StreamReader(File.OpenRead(filePath)))
                {
                    return await reader.ReadLineAsync();
                }

            }
            catch (Exception ex)
            {
                Reporter.LogError("Error in configuration reader while trying to read file header", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same JsonSettings.Get() the writer serializes with; any deserialization
        /// exception is logged and turned into null.
        /// </summary>
        private static T DeserializeContent<T>(string data) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(data, JsonSettings.Get());
            }
            catch (Exception ex)
            {
                Reporter.LogError($"Configuration reader, method DeserializeContent, deserialization error, type " + typeof(T).Name, ex);
                return null;
            }
        }

        /// <summary>
        /// Fetches a device of the file's type from ConfigurationObjectDatabase and copies Basis
        /// and MetaData onto it. Only the first property is used, as the address; a null or empty
        /// property list leaves the address as it came from the database.
        /// </summary>
        private static MLGBase GetDeviceFromFileConfig(ConfigurationInfo configuration)
        {
            ConfigurationObjectInfo deviceInfo = configuration.Device;
            MLGBase device = ConfigurationObjectDatabase.GetDevice(deviceInfo.Type);

            if (device == null)
            {
                Reporter.LogError("In GetDeviceFromFileConfig did not find device of type from file, type : " + deviceInfo.Type.FullName);
                return null;
            }

            device.Basis = deviceInfo.Basis;
            device.MetaData = deviceInfo.MetaData;
            if (deviceInfo.Properties?.Count > 0)
            {
                device.Address = Convert.ToByte(deviceInfo.Properties[0].Value);
            }
            return device;
        }

        /// <summary>
        /// Creates a module of the file's type and fills it. Returns null, without a report, when
        /// the type is unknown, and returns null with a report when the checksum over Basis fails.
        /// Properties follow the same positional order as in ParseDataIntoConfiguration, and
        /// entries past index 3 are ignored.
        /// </summary>
        private static ConfigurationObject ParseDataIntoNewModules(ConfigurationObjectInfo objInfo)
        {
            ConfigurationObject module = ConfigurationObjectDatabase.GetModule(objInfo.Type);

            if (module == null)
            {
                return null;
            }

            if (!CheckSum32.Check(objInfo.Basis, objInfo.Checksum))
            {
                Reporter.Log(null, LOG_ENTRY_TYPE.ERROR, "Configuration reader: checksum check failed");
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                return null;
            }

            module.Basis = objInfo.Basis;
            module.MetaData = objInfo.MetaData;

            if (objInfo.Properties != null)
            {
                Property property;
                if ((property = objInfo.Properties.ElementAtOrDefault(0)) != null)
                {
                    module.Address = Convert.ToByte(property.Value);
                }
                if ((property = objInfo.Properties.ElementAtOrDefault(1)) != null)
                {
                    module.CaseNumber = Convert.ToByte(property.Value);
                }
                if ((property = objInfo.Properties.ElementAtOrDefault(2)) != null)
                {
                    module.IsDouble = Convert.ToBoolean(property.Value);
                }
                if ((property = objInfo.Properties.ElementAtOrDefault(3)) != null)
                {
                    module.ProgramVersion = (DateTime)property.Value;
                }
            }

            return module;
        }

        /// <summary>
        /// Translates the device's Basis first, then each direct child's, marking each object
        /// CONNECTED right after its own translation. An exception stops the loop and returns
        /// false, but objects already handled keep their CONNECTED state.
        /// </summary>
        private static bool TranslateAllBasises(MLGBase device)
        {
            try
            {
                device.Translate(device.Basis);
                device.ChangeState(DEVICE_STATE.CONNECTED);

                foreach (var child in device.Children)
                {
                    child.Translate(child.Basis);
                    child.ChangeState(DEVICE_STATE.CONNECTED);
                }

                return true;
            }
            catch (Exception ex)
            {
                Reporter.LogError("Error in TranslateAllBasises", ex);
                Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
                return false;
            }
        }

        /// <summary>
        /// Accepts the file only if module type, parent type and data entry count all match the
        /// program's configuration. Equal data is logged but still returns true, so ReadSingleAsync
        /// inserts it anyway.
        /// </summary>
        public static bool ValidateSingleConfig(SingleConfig programConfig, SingleConfig inputConfig)
        {
            if (inputConfig.ModuleType != programConfig.ModuleType)
            {
                Reporter.StatusError("Konfiguracja z pliku niezgodna z modułem docelowym");
                Reporter.LogError("In ValidateSingleConfig, invalid input module type in file," +
                    $"Target type: {programConfig.ModuleType.Name}, Input type: {inputConfig.ModuleType.Name} ");
                return false;
            }

            if (inputConfig.ParentType != programConfig.ParentType)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Konfiguracja z pliku niezgodna z urządzeniem docelowym");
                Reporter.LogError("In ValidateSingleConfig, invalid parent type of config in file," +
                    $"Target type: {programConfig.ParentType.Name}, Input type: {inputConfig.ParentType.Name} ");
                return false;
            }

            if (inputConfig.ConfigurationData.Count != programConfig.ConfigurationData.Count)
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Błąd podczas importowania konfiguracji");
                Reporter.LogError("In ValidateSingleConfig, invalid data count of config in file," +
                    $"Target count: {programConfig.ConfigurationData.Count}, Input count: {inputConfig.ConfigurationData.Count} ");
                return false;
            }

            if (inputConfig.ConfigurationData.SequenceEqual(programConfig.ConfigurationData))
            {
                Reporter.LogError("In ValidateSingleConfig, configuration in file and in program are equal");
            }

            return true;
        }
    }
}
