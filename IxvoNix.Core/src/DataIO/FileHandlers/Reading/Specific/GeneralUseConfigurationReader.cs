/*
 * Turns a configuration file made of a header line and JSON content into device objects, either
 * building a new device with its modules or filling an existing configuration object. Read and
 * ReadAsync check integrity against the header, deserialize a ConfigurationInfo, fetch a device of
 * the stored type from ConfigurationObjectDatabase and attach a new module for each child entry
 * that can be built. ReadInto and ReadIntoAsync choose a path by the header's FileType: a full
 * configuration must match the target's type and module count, while a single-module config is
 * checked against the target's current one before insertion. Failures surface as null or false,
 * mostly with a Reporter message.
 */
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.FileHandlers.Models;
using IxvoNix.Core;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;

namespace IxvoNix.Core.DataIO.FileHandlers.Reading.Specific
{
	public class GeneralUseConfigurationReader : ConfigurationReaderBase
	{
		/// <summary>
		/// A device whose ID equals either constant is treated as single-processor, and every
		/// module built or filled under it gets IsVirtual set to true.
		/// </summary>
		private const int SC16_IDENTIFICATOR = 53;
		private const int ATS3_IDENTIFICATOR = 54;

		/// <summary>
		/// Read runs the same steps with a blocking load; both return null at the first failed
		/// step, otherwise the built device with FilePath set.
		/// </summary>
		public async override Task<ConfigurationObject> ReadAsync(FileInfo sourceFile)
		{
			if (!sourceFile.Exists)
			{
				Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
				Reporter.LogError($"In {nameof(ReadAsync)} invalid file path: {sourceFile}");
				return null;
			}

			(string headerLine, string data) = await LoadFileHeaderAndContentAsync(sourceFile.FullName);

			// An empty header or an empty body stops here, before the header parser or the
			// deserializer see it.
			if (string.IsNullOrEmpty(headerLine) || string.IsNullOrEmpty(data))
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				Reporter.LogError("In ReadAsync could not load file content");
				return null;
			}

			Header header = FileHeaderReader.ParseHeader(headerLine);

			// No Reporter call is made here; a failed integrity check just yields null.
			if (!CheckFileIntegrity<ConfigurationInfo>(data, header))
			{
				return null;
			}

			ConfigurationInfo configurationFromFile = DeserializeContent<ConfigurationInfo>(data);
			if (configurationFromFile == null)
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				return null;
			}


			// Null when ConfigurationObjectDatabase knows no device of the stored type.
			MLGBase device = GetDeviceFromFileConfig(configurationFromFile);
			if (device == null)
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				return null;
			}

			return ConstructConfigurationWithModules(sourceFile, configurationFromFile, device);
		}

		public override ConfigurationObject Read(FileInfo sourceFile)
		{
			if (!sourceFile.Exists)
			{
				Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
				Reporter.LogError($"In {nameof(ReadAsync)} invalid file path: {sourceFile}");
				return null;
			}

			(string headerLine, string data) = LoadFileHeaderAndContent(sourceFile.FullName);

			if (string.IsNullOrEmpty(headerLine) || string.IsNullOrEmpty(data))
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				Reporter.LogError("In ReadAsync could not load file content");
				return null;
			}

			Header header = FileHeaderReader.ParseHeader(headerLine);

			if (!CheckFileIntegrity<ConfigurationInfo>(data, header))
			{
				return null;
			}

			ConfigurationInfo configurationFromFile = DeserializeContent<ConfigurationInfo>(data);
			if (configurationFromFile == null)
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				return null;
			}


			MLGBase device = GetDeviceFromFileConfig(configurationFromFile);
			if (device == null)
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				return null;
			}

			return ConstructConfigurationWithModules(sourceFile, configurationFromFile, device);
		}

		/// <summary>
		/// The body goes on without an emptiness check, and any FileType other than the two handled
		/// gives false with no message; ReadInto does the same with a blocking load.
		/// </summary>
		public async override Task<Boolean> ReadIntoAsync(FileInfo sourceFile, ConfigurationObject confObj)
		{
			if (!sourceFile.Exists)
			{
				Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
				Reporter.LogError($"In {nameof(ReadIntoAsync)} invalid file path: {sourceFile}");
				return false;
			}

			(string headerLine, string data) = await LoadFileHeaderAndContentAsync(sourceFile.FullName);
			Header header = FileHeaderReader.ParseHeader(headerLine);

			switch (header.FileType)
			{
				case "ConfigurationInfo":
					return DeserializeFullConfigurationAndParseIntoObject(header, data, confObj);

				case "SingleConfig":
					return DeserializeSingleConfigurationAndParseIntoObject(header, data, confObj);

				default:
					return false;
			}
		}

		public override Boolean ReadInto(FileInfo sourceFile, ConfigurationObject confObj)
		{
			if (!sourceFile.Exists)
			{
				Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
				Reporter.LogError($"In {nameof(ReadIntoAsync)} invalid file path: {sourceFile}");
				return false;
			}

			(string headerLine, string data) = LoadFileHeaderAndContent(sourceFile.FullName);
			Header header = FileHeaderReader.ParseHeader(headerLine);

			switch (header.FileType)
			{
				case "ConfigurationInfo":
					return DeserializeFullConfigurationAndParseIntoObject(header, data, confObj);

				case "SingleConfig":
					return DeserializeSingleConfigurationAndParseIntoObject(header, data, confObj);

				default:
					return false;
			}
		}

		/// <summary>
		/// Succeeds only when the integrity check passes, the body deserializes and
		/// ValidateSingleConfig accepts it against the target's current SingleConfig; only then
		/// does Insert write into confObj.
		/// </summary>
		private Boolean DeserializeSingleConfigurationAndParseIntoObject(Header header, string data, ConfigurationObject confObj)
		{
			if (!CheckFileIntegrity<SingleConfig>(data, header))
			{
				return false;
			}

			SingleConfig inputConfig = DeserializeContent<SingleConfig>(data);
			if (inputConfig == null)
			{
				Reporter.Status(APPLICATION_STATUS.ERROR, "Nie udało się wczytać konfiguracji z pliku");
				return false;
			}

			SingleConfig currentDeviceConfiguration = SingleConfig.Get(confObj);
			if (ValidateSingleConfig(currentDeviceConfiguration, inputConfig))
			{
				SingleConfig.Insert(inputConfig, confObj);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The steps run in this order: integrity check, deserialize, compatibility check, copy of
		/// Basis and MetaData, then translation.
		/// </summary>
		private Boolean DeserializeFullConfigurationAndParseIntoObject(Header header, string data, ConfigurationObject confObj)
		{
			if (!CheckFileIntegrity<ConfigurationInfo>(data, header))
			{
				return false;
			}

			ConfigurationInfo configurationFromFile = DeserializeContent<ConfigurationInfo>(data);
			if (configurationFromFile == null)
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				return false;
			}

			if (!CanParseDataInto(configurationFromFile, confObj))
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				Reporter.LogError("Cannot parse data into configuration!");
				return false;
			}

			// The copy happens before TranslateAllBasises, so if translation returns false the
			// target already holds the file's Basis and MetaData.
			ParseDataIntoConfiguration(configurationFromFile, confObj);

			return TranslateAllBasises(confObj);
		}

		/// <summary>
		/// Drops the database device's existing children and replaces them with modules made from
		/// the file, then translates the whole tree. FilePath is set only after translation
		/// succeeds.
		/// </summary>
		private static ConfigurationObject ConstructConfigurationWithModules(FileInfo sourceFile, ConfigurationInfo configurationFromFile, MLGBase device)
		{
			device.Children.Clear();

			var deviceIsSingleProcessor = device.ID == SC16_IDENTIFICATOR || device.ID == ATS3_IDENTIFICATOR;

			foreach (ConfigurationObjectInfo childInfo in configurationFromFile.Children)
			{
				ConfigurationObject newModule = ParseDataIntoNewModules(childInfo);

				// Entries whose type is unknown or whose checksum fails give null and are left
				// out, so the device can end with fewer modules than the file lists.
				if (newModule != null)
				{
					newModule.IsVirtual = deviceIsSingleProcessor;
					device.AddChild(newModule);
				}
			}

			// Runs once every module is attached, before translation.
			device.ReassignParentStatus();
			if (!TranslateAllBasises(device))
			{
				return null;
			}
			device.FilePath = sourceFile.FullName;
			return device;
		}

		#region Common
		/// <summary>
		/// Accepts the file only when the stored device type equals the program object's runtime
		/// type exactly, the module counts agree and each module's Basis passes its stored
		/// checksum. For example, 3 modules in the file against 4 in the program gives false.
		/// </summary>
		private static Boolean CanParseDataInto(ConfigurationInfo configurationFromFile, ConfigurationObject configurationFromProgram)
		{
			if (configurationFromFile.Device.Type != configurationFromProgram.GetType())
			{
				Reporter.LogError("Configuration from file has different type than configuration from program.");
				return false;
			}

			if (configurationFromFile.Children.Count != configurationFromProgram.Children.Count)
			{
				Reporter.LogError("Modules count different in file config and program config");
				return false;
			}

			foreach (ConfigurationObjectInfo childInfo in configurationFromFile.Children)
			{
				if (!CheckSum32.Check(childInfo.Basis, childInfo.Checksum))
				{
					Reporter.LogError("Checksum check failed");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Overwrites the target and pairs its modules with the file's entries by position after
		/// sorting both by type name: a program order B, A and a file order A, B both become A, B,
		/// so each type meets its own entry. CanParseDataInto has already checked that the counts
		/// are equal.
		/// </summary>
		private static void ParseDataIntoConfiguration(ConfigurationInfo configurationFromFile, ConfigurationObject parentTargetObject)
		{
			parentTargetObject.Basis = configurationFromFile.Device.Basis;
			parentTargetObject.MetaData = configurationFromFile.Device.MetaData;

			IOrderedEnumerable<ConfigurationObject> children = parentTargetObject.Children.OrderBy(x => x.Type.Name);
			IOrderedEnumerable<ConfigurationObjectInfo> childrenInfo = configurationFromFile.Children.OrderBy(x => x.Type.Name);

			var deviceIsSingleProcessor = parentTargetObject.ID == SC16_IDENTIFICATOR || parentTargetObject.ID == ATS3_IDENTIFICATOR;

			ForEach.Double(children, childrenInfo, (child, childData) =>
			{
				child.Basis = childData.Basis;
				child.MetaData = childData.MetaData;
				child.IsVirtual = deviceIsSingleProcessor;
				// Properties are read by position: 0 address, 1 case number, 2 IsDouble, 3 program
				// version. ElementAtOrDefault gives null past the end, so a two-entry list sets
				// only the address and case number and leaves the rest unchanged.
				if (childData.Properties != null)
				{
					if (childData.Properties.ElementAtOrDefault(0) is Property addressProperty)
					{
						// Convert.ToByte throws OverflowException for numbers outside 0 to 255.
						child.Address = Convert.ToByte(addressProperty.Value);
					}
					if (childData.Properties.ElementAtOrDefault(1) is Property caseNumberProperty)
					{
						child.CaseNumber = Convert.ToByte(caseNumberProperty.Value);
					}
					if (childData.Properties.ElementAtOrDefault(2) is Property isDoubleProperty)
					{
						child.IsDouble = Convert.ToBoolean(isDoubleProperty.Value);
					}
					if (childData.Properties.ElementAtOrDefault(3) is Property programVersionProperty)
					{
						child.ProgramVersion = (DateTime)programVersionProperty.Value;
					}
				}
			});
		}

		/// <summary>
		/// Any exception from Json.NET is logged with the target type's name and turned into null;
		/// callers treat null as a failed read.
		/// </summary>
		private static T DeserializeContent<T>(string data) where T : class
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(data, JsonSettings.Get());
			}
			catch (Exception ex)
			{
				Reporter.LogError("Configuration reader, method DeserializeContent, deserialization error, type "
					+ typeof(T).Name, ex);
			}

			return null;
		}

		private static MLGBase GetDeviceFromFileConfig(ConfigurationInfo configuration)
		{
			ConfigurationObjectInfo deviceInfo = configuration.Device;

			MLGBase device = ConfigurationObjectDatabase.GetDevice(deviceInfo.Type);
			if (device == null)
			{
				Reporter.LogError("Did not find device of type from file, type : " + deviceInfo.Type.FullName);
				return null;
			}

			device.Basis = deviceInfo.Basis;
			device.MetaData = deviceInfo.MetaData;

			// Only the first property is used for the device, as its address; a null or empty list
			// leaves the address as the database gave it.
			if (deviceInfo.Properties?.Count > 0)
			{
				device.Address = Convert.ToByte(deviceInfo.Properties[0].Value);
			}

			return device;
		}

		/// <summary>
		/// Uses the same positional property mapping as ParseDataIntoConfiguration, but on a fresh
		/// module from the database. An unknown type returns null silently, while a checksum
		/// failure reports an error.
		/// </summary>
		private static ConfigurationObject ParseDataIntoNewModules(ConfigurationObjectInfo objInfo)
		{
			ConfigurationObject newModule = ConfigurationObjectDatabase.GetModule(objInfo.Type);
			if (newModule == null)
			{
				return null;
			}

			if (!CheckSum32.Check(objInfo.Basis, objInfo.Checksum))
			{
				Reporter.Log(null, LOG_ENTRY_TYPE.ERROR, "Configuration reader: checksum check failed");
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				return null;
			}

			newModule.Basis = objInfo.Basis;
			newModule.MetaData = objInfo.MetaData;
			if (objInfo.Properties != null)
			{
				if (objInfo.Properties.ElementAtOrDefault(0) is Property addressProperty)
				{
					newModule.Address = Convert.ToByte(addressProperty.Value);
				}
				if (objInfo.Properties.ElementAtOrDefault(1) is Property caseNumberProperty)
				{
					newModule.CaseNumber = Convert.ToByte(caseNumberProperty.Value);
				}
				if (objInfo.Properties.ElementAtOrDefault(2) is Property isDoubleProperty)
				{
					newModule.IsDouble = Convert.ToBoolean(isDoubleProperty.Value);
				}
				if (objInfo.Properties.ElementAtOrDefault(3) is Property programVersionProperty)
				{
					newModule.ProgramVersion = (DateTime)programVersionProperty.Value;
				}
			}

			return newModule;
		}
		#endregion

		#region Single Config Reading
		/// <summary>
		/// Checks whether the <see cref="SingleConfig"/> from file matches the target module, its parent device and data count.
		/// </summary>
		public Boolean ValidateSingleConfig(SingleConfig programConfig, SingleConfig inputConfig)
		{
			if (inputConfig.ModuleType != programConfig.ModuleType)
			{
				Reporter.StatusError("Konfiguracja z pliku niezgodna z modułem docelowym");
				Reporter.LogError($"In {nameof(ValidateSingleConfig)}, invalid input module type in file," +
					$"Target type: {programConfig.ModuleType.Name}, Input type: {inputConfig.ModuleType.Name} ");
				return false;
			}

			if (inputConfig.ParentType != programConfig.ParentType)
			{
				Reporter.Status(APPLICATION_STATUS.ERROR, "Konfiguracja z pliku niezgodna z urządzeniem docelowym");
				Reporter.LogError($"In {nameof(ValidateSingleConfig)}, invalid parent type of config in file," +
					$"Target type: {programConfig.ParentType.Name}, Input type: {inputConfig.ParentType.Name} ");
				return false;
			}

			// Only the counts are compared here, not the values.
			if (inputConfig.ConfigurationData.Count != programConfig.ConfigurationData.Count)
			{
				Reporter.Status(APPLICATION_STATUS.ERROR, "Błąd podczas importowania konfiguracji");
				Reporter.LogError($"In {nameof(ValidateSingleConfig)}, invalid data count of config in file," +
					$"Target count: {programConfig.ConfigurationData.Count}, Input count: {inputConfig.ConfigurationData.Count} ");
				return false;
			}

			// Identical content is only logged; the method still returns true, so the caller
			// inserts it.
			if (inputConfig.ConfigurationData.SequenceEqual(programConfig.ConfigurationData))
			{
				Reporter.LogError($"In {nameof(ValidateSingleConfig)}, configuration in file and in program are equal");
			}

			return true;
		}
		#endregion
	}
}
