/*
 * Holds the application's persisted preferences as one shared instance and stores them as indented
 * JSON in appSettings.config in the working directory. Load must be called before Properties, Save
 * or SaveAsync is used. Load builds the instance once, and the constructor reads the file, parses
 * it into a JObject and copies each known key onto its property. Any key that is missing or
 * unreadable keeps its initializer default. Saving serializes the public properties with Json.NET,
 * overwrites the file and raises Saved. Read and write errors are logged through Reporter and not
 * rethrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.DataIO.Connection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace IxvoNix.Core
{
    public class Settings
    {
        private const string SETTINGS_FILE_PATH = "appSettings.config";
        /// <summary>
        /// Set once by Load and never replaced. It stays null until then.
        /// </summary>
        private static Settings _instance;
        /// <summary>
        /// True while a save is writing. Save and SaveAsync return without saving while it is set,
        /// so overlapping saves are dropped rather than queued.
        /// </summary>
        private bool _isSaving;

        /// <summary>
        /// Null until Load has run.
        /// </summary>
        [JsonIgnore]
        public static Settings Properties { get => _instance; }

        /// <summary>
        /// Triggered as last method.
        /// </summary>
        public event EventHandler Loaded;
        /// <summary>
        /// Triggered as last method.
        /// </summary>
        public event EventHandler Saved;

        #region Properties
        [Description("Sprawdź dostępność aktualizacji przy starcie aplikacji")]
        public bool UpdateOnStart { get; set; } = true;
        [Description("Pobierz całą konfigurację po udanym połączeniu")]
        public bool FetchAllOnConnect { get; set; } = true;
        [Description("Komunikacja za pomocą serwera TALMEREN")]
        public bool UseTALMERENServer { get; set; } = false;
        /// <summary>
        /// Each item is written through FileInfoJSONConverter, and WriteValuesToProperties reads
        /// the list back as path strings.
        /// </summary>
        [Description("Ostatnio otwierane pliki")]
        [JsonProperty(ItemConverterType = typeof(FileInfoJSONConverter))]
        public List<FileInfo> LastFiles { get; set; } = new List<FileInfo>();
        [Description("Automatycznie pobieraj konfigurację")]
        public bool AutoFetchEnabled { get; set; } = true;
        [Description("Pokazuj wszystkie opcje konfiguracji")]
        public bool ShowFullView { get; set; } = false;
        [Description("Warstwa fizyczna połączenia")]
        public MEDIUM_TYPE MediumType { get; set; }
        [Description("Protokół połączenia")]
        public PROTOCOL_TYPE ProtocolType { get; set; }
        #region Timeout
        [Description("Wartość bazowa timeoutu")]
        public int Timeout { get; set; } = 15;
        #endregion
        #region Serial port properties
        [Description("Port szeregowy")]
        public string SerialPort { get; set; } = string.Empty;
        [Description("Prędkość komunikacji")]
        public int BitRate { get; set; } = 115200;
        [Description("Handshake")]
        public Handshake Handshake { get; set; } = Handshake.None;
        [Description("Bity danych")]
        public int DataBits { get; set; } = 8;
        [Description("Bity danych")]
        public PARITY Parity { get; set; }
        [Description("Bity stopu")]
        public STOP_BITS StopBits { get; set; } = STOP_BITS.ONE;
        #endregion
        #region Ethernet/TCP_IP properties
        [Description("Adres IP połączenia")]
        public string DestinationIPAddress { get; set; } = "127.0.0.1";
        [Description("Port docelowy")]
        public int DestinationPort { get; set; } = 8080;
        #endregion
        [Description("Ostatnie połączenia")]
        public List<DeviceConnection> LastConnections { get; set; } = new List<DeviceConnection>();
        #region CZAZNT instrument
        [Description("Konfiguracja pomiarów CZAZ-NT")]
        public CZAZNTMeasurementInfo[] CZAZNTMeasurements { get; set; } = new CZAZNTMeasurementInfo[0];
        [Description("Dokładność wyświetlania pomiarów")]
        public MEASUREMENT_PRECISION Precision { get; set; } = MEASUREMENT_PRECISION.THREE_DIGITS;
        #endregion
        [Description("Type edytora logiki PLC")]
        public int LogicEditorType { get; set; } = 0;
        #endregion

        #region Constructor and methods
        /// <summary>
        /// Private, so Load is the only way to create the instance. The file is read as part of
        /// construction.
        /// </summary>
        private Settings()
        {
            TryLoadSettingsFromFile();
        }

        public static void Load()
        {
            // Repeated calls keep the first instance, so the file is read only once per process.
            if (_instance != null)
            {
                return;
            }
            _instance = new Settings();
        }
        
        public static async Task SaveAsync()
        {
            // Requires Load to have run first, because _instance is used here without a null
            // check.
            if (_instance._isSaving)
            {
                return;
            }
            await _instance.SaveSettingsFileAsync();
        }

        public static void Save()
        {
            if (_instance._isSaving)
            {
                return;
            }
            _instance.SaveSettingsFile();
        }

        private async Task SaveSettingsFileAsync()
        {
            // The flag is cleared only after the await completes, so a Save or SaveAsync started
            // in the meantime is skipped.
            _isSaving = true;
            string serializedDatabase = SerializeSettingsDatabase();

            await SaveFileContentAsync(serializedDatabase);

            _isSaving = false;

            // Raised after write errors as well, because SaveFileContentAsync logs those errors
            // and does not rethrow them.
            Saved?.Invoke(this, EventArgs.Empty);
        }

        private void SaveSettingsFile()
        {
            _isSaving = true;
            string serializedDatabase = SerializeSettingsDatabase();

            SaveFileContent(serializedDatabase);

            _isSaving = false;

            Saved?.Invoke(this, EventArgs.Empty);
        }

        private void TryLoadSettingsFromFile()
        {
            // A missing or unreadable file yields an empty string rather than an exception.
            string orderContent = LoadFileContent();
            JObject properties = DeserializeSettingsDatabase(orderContent);

            // With a null or partial JObject, each failing lookup is logged and its property keeps
            // its current value.
            WriteValuesToProperties(properties);

            Loaded?.Invoke(this, EventArgs.Empty);
        }

        private void WriteValuesToProperties(JObject dataSource)
        {
            // Every line follows the same pattern. The TryGet helpers return null on any
            // exception, and ?? then keeps the value the property already had. On first load that
            // is the initializer default, so Timeout stays 15 when its key is absent.
            this.AutoFetchEnabled = this.TryGetValueStruct<bool>(dataSource, nameof(this.AutoFetchEnabled)) ?? this.AutoFetchEnabled;
            this.UpdateOnStart = this.TryGetValueStruct<bool>(dataSource, nameof(this.UpdateOnStart)) ?? this.UpdateOnStart;
            this.UseTALMERENServer = this.TryGetValueStruct<bool>(dataSource, nameof(this.UseTALMERENServer)) ?? this.UseTALMERENServer;
            this.ShowFullView = this.TryGetValueStruct<bool>(dataSource, nameof(this.ShowFullView)) ?? this.ShowFullView;
            this.AutoFetchEnabled = this.TryGetValueStruct<bool>(dataSource, nameof(this.AutoFetchEnabled)) ?? this.AutoFetchEnabled;
            // Blank paths are dropped, and each remaining path is wrapped in a FileInfo.
            this.LastFiles = this.TryGetValueClass<List<string>>(dataSource, nameof(this.LastFiles))?.Where(path => !string.IsNullOrEmpty(path)).Select(path => new FileInfo(path)).ToList() ?? this.LastFiles;
            this.MediumType = this.TryGetValueEnum<MEDIUM_TYPE>(dataSource, nameof(this.MediumType)) ?? this.MediumType;
            this.ProtocolType = this.TryGetValueEnum<PROTOCOL_TYPE>(dataSource, nameof(this.ProtocolType)) ?? this.ProtocolType;
            this.SerialPort = this.TryGetValueClass<string>(dataSource, nameof(this.SerialPort)) ?? this.SerialPort;
            this.BitRate = this.TryGetValueStruct<int>(dataSource, nameof(this.BitRate)) ?? this.BitRate;
            this.Handshake = this.TryGetValueEnum<Handshake>(dataSource, nameof(this.Handshake)) ?? this.Handshake;
            this.DataBits = this.TryGetValueStruct<int>(dataSource, nameof(this.DataBits)) ?? this.DataBits;
            this.Parity = this.TryGetValueEnum<PARITY>(dataSource, nameof(this.Parity)) ?? this.Parity;
            this.StopBits = this.TryGetValueEnum<STOP_BITS>(dataSource, nameof(this.StopBits)) ?? this.StopBits;
            this.DestinationIPAddress = this.TryGetValueClass<string>(dataSource, nameof(this.DestinationIPAddress)) ?? this.DestinationIPAddress;
            this.DestinationPort = this.TryGetValueStruct<int>(dataSource, nameof(this.DestinationPort)) ?? this.DestinationPort;
            this.LastConnections = this.TryGetValueClass<List<DeviceConnection>>(dataSource, nameof(this.LastConnections)) ?? this.LastConnections;
            this.Timeout = this.TryGetValueStruct<int>(dataSource, nameof(this.Timeout)) ?? this.Timeout;
            this.CZAZNTMeasurements = this.TryGetValueClass<CZAZNTMeasurementInfo[]>(dataSource, nameof(this.CZAZNTMeasurements)) ?? this.CZAZNTMeasurements;
            this.Precision = this.TryGetValueEnum<MEASUREMENT_PRECISION>(dataSource, nameof(this.Precision)) ?? this.Precision;
            this.LogicEditorType = this.TryGetValueStruct<int>(dataSource, nameof(this.LogicEditorType)) ?? this.LogicEditorType;
        }

        private string LoadFileContent()
        {
            // A missing file is not treated as an error. The empty content leads to every property
            // keeping its default.
            if (File.Exists(SETTINGS_FILE_PATH) == false)
            {
                return string.Empty;
            }
            try
            {
                using (FileStream reader = File.Open(SETTINGS_FILE_PATH, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader content = new StreamReader(reader))
                    {
                        string readContentString = content.ReadToEnd();
                        return readContentString;
                    }
                }
            } catch(Exception e)
            {
                // Any read failure is logged and then handled like a missing file.
                Reporter.LogError("Settings file appSettings.config could not be loaded", e);
                return string.Empty;
            }
        }

        private void SaveFileContent(string contentToWrite)
        {
            try
            {
                byte[] serializedBytes = Encoding.Default.GetBytes(contentToWrite);
                // FileMode.Truncate needs an existing file, so Create is used when the file is
                // absent. In both cases the old content is replaced.
                FileMode mode = File.Exists(SETTINGS_FILE_PATH) ? FileMode.Truncate : FileMode.Create;
                using (FileStream writer = File.Open(SETTINGS_FILE_PATH, mode, FileAccess.Write))
                {
                    // write to file.
                    writer.Write(serializedBytes, 0, serializedBytes.Length);
                    writer.Flush();
                }
            } catch (Exception e)
            {
                // Failures are logged and not rethrown, so Save returns normally.
                Reporter.LogError("Settings file appSettings.config could not be saved", e);
            }
        }

        private async Task SaveFileContentAsync(string contentToWrite)
        {
            try
            {
                byte[] serializedBytes = Encoding.Default.GetBytes(contentToWrite);
                // Uses the same mode choice and error handling as SaveFileContent, but writes and
                // flushes asynchronously.
                FileMode mode = File.Exists(SETTINGS_FILE_PATH) ? FileMode.Truncate : FileMode.Create;
                using (FileStream writer = File.Open(SETTINGS_FILE_PATH, mode, FileAccess.Write))
                {
                    // write to file.
                    await writer.WriteAsync(serializedBytes, 0, serializedBytes.Length);
                    await writer.FlushAsync();
                }
            } catch (Exception e)
            {
                Reporter.LogError("Settings file appSettings.config could not be saved", e);
            }
        }

        #region tryget methods

        /// <summary>
        /// Lookup for reference types. It returns null after logging when the key is missing, the
        /// source is null or the value cannot be converted to T.
        /// </summary>
        private T TryGetValueClass<T>(JObject source, string propertyName)
            where T : class
        {
            try
            {
                return source[propertyName].ToObject<T>();
            } catch (Exception e)
            {
                Reporter.LogError($"Could not get value of {propertyName} from deserialized JObject in SettingsDatabase", e);
                return default(T);
            }
        }

        /// <summary>
        /// Lookup for value types. It returns T? so that a failed read, which gives null, can be
        /// told apart from a stored default such as 0 or false.
        /// </summary>
        private T? TryGetValueStruct<T>(JObject source, string propertyName)
            where T : struct
        {
            try
            {
                return source[propertyName].Value<T>();
            }
            catch (Exception e)
            {
                Reporter.LogError($"Could not get value of {propertyName} from deserialized JObject in SettingsDatabase", e);
                return default(T?);
            }
        }

        /// <summary>
        /// Works like TryGetValueStruct but for enums, which are converted with ToObject instead of
        /// Value.
        /// </summary>
        private T? TryGetValueEnum<T>(JObject source, string propertyName)
            where T : struct, System.Enum
        {
            try
            {
                return source[propertyName].ToObject<T>();
            }
            catch (Exception e)
            {
                Reporter.LogError($"Could not get value of {propertyName} from deserialized JObject in SettingsDatabase", e);
                return default(T?);
            }
        }
        #endregion

        private JObject DeserializeSettingsDatabase(string serializedObject)
        {
            JObject database;
            try
            {
                // Malformed JSON is logged and gives a null JObject. WriteValuesToProperties then
                // keeps every property at its default.
                database = JsonConvert.DeserializeObject<JObject>(serializedObject);
            }
            catch (Exception e)
            {
                Reporter.LogError("Could not deserialize object in SettingsDatabase", e);
                return null;
            }
            return database;
        }
        private string SerializeSettingsDatabase()
        {
            // Builds the JSON from the public instance properties and honours the JsonProperty
            // converter on LastFiles. Private fields such as _isSaving are not written.
            string serializedObject = JsonConvert.SerializeObject(JObject.FromObject(this), new JsonSerializerSettings { Formatting = Formatting.Indented });
            return serializedObject;
        }
        #endregion
    }
}
