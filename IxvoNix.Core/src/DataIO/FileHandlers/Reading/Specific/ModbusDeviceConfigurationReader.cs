/*
 * Rebuilds Modbus device configurations from a header line plus JSON text that was shifted with
 * CaesarCipher. Read and ReadAsync pass the text to ProcessConfigurationFile, which picks a
 * whole-device or a single-module path by the header's FileType. That method turns any exception
 * raised inside into a status error and null. Each object is made from ConfigurationObjectDatabase
 * by type and filled from its Miscellaneous strings. Its Basis is then built by a data strategy
 * from the file's named sector bytes and a default set. ReadInto and ReadIntoAsync build a
 * separate object the same way and translate its Basis into the target when the types match.
 */
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.FileHandlers.Models;
using IxvoNix.Core.DataIO.FileHandlers.Writing.Services;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Core;

namespace IxvoNix.Core.DataIO.FileHandlers.Reading.Specific
{
	public class ModbusDeviceConfigurationReader : ConfigurationReaderBase
	{
		#region Read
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

			return ProcessConfigurationFile(headerLine, data);
		}

		public async override Task<ConfigurationObject> ReadAsync(FileInfo sourceFile)
		{
			if (!sourceFile.Exists)
			{
				Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
				Reporter.LogError($"In {nameof(ReadAsync)} invalid file path: {sourceFile}");
				return null;
			}

			(string headerLine, string data) = await LoadFileHeaderAndContentAsync(sourceFile.FullName);

			if (string.IsNullOrEmpty(headerLine) || string.IsNullOrEmpty(data))
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				Reporter.LogError("In ReadAsync could not load file content");
				return null;
			}

			return ProcessConfigurationFile(headerLine, data);
		}
		#endregion

		#region Read Into
		/// <summary>
		/// ReadIntoAsync differs only in loading the file asynchronously; neither copies anything
		/// but Basis into confObj.
		/// </summary>
		public override Boolean ReadInto(FileInfo sourceFile, ConfigurationObject confObj)
		{
			if (!sourceFile.Exists)
			{
				Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
				Reporter.LogError($"In {nameof(ReadAsync)} invalid file path: {sourceFile}");
				return false;
			}

			(string headerLine, string data) = LoadFileHeaderAndContent(sourceFile.FullName);

			if (string.IsNullOrEmpty(headerLine) || string.IsNullOrEmpty(data))
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				Reporter.LogError("In ReadAsync could not load file content");
				return false;
			}

			// The top of confObj's hierarchy, or null when confObj is itself the top. A null
			// parent makes a single-module file build its object as a device.
			ConfigurationObject parent = confObj.GetHierarchyTop() == confObj ? null : confObj.GetHierarchyTop();
			ConfigurationObject importedConfiguration = ProcessConfigurationFile(headerLine, data, parent);
			if (importedConfiguration == null)
			{
				return false;
			}
			// The type is compared only after the whole object is built from the file.
			if (importedConfiguration.Type != confObj.Type)
			{
				Reporter.StatusError("Konfiguracja z pliku niezgodna z modułem docelowym");
				Reporter.LogError("In ValidateSingleConfig, invalid input module type in file," +
					$"Target type: {confObj.Type}, Input type: {importedConfiguration.Type} ");
				return false;
			}

			return CopyDataToProgramConfiguration(confObj, importedConfiguration);
		}

		public async override Task<Boolean> ReadIntoAsync(FileInfo sourceFile, ConfigurationObject confObj)
		{
			if (!sourceFile.Exists)
			{
				Reporter.StatusError("Nieprawidłowa ścieżka do pliku");
				Reporter.LogError($"In {nameof(ReadAsync)} invalid file path: {sourceFile}");
				return false;
			}

			(string headerLine, string data) = await LoadFileHeaderAndContentAsync(sourceFile.FullName);

			if (string.IsNullOrEmpty(headerLine) || string.IsNullOrEmpty(data))
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				Reporter.LogError("In ReadAsync could not load file content");
				return false;
			}

			ConfigurationObject parent = confObj.GetHierarchyTop() == confObj ? null : confObj.GetHierarchyTop();
			ConfigurationObject importedConfiguration = ProcessConfigurationFile(headerLine, data, parent);
			if (importedConfiguration == null)
			{
				return false;
			}
			if (importedConfiguration.Type != confObj.Type)
			{
				Reporter.StatusError("Konfiguracja z pliku niezgodna z modułem docelowym");
				Reporter.LogError("In ValidateSingleConfig, invalid input module type in file," +
					$"Target type: {confObj.Type}, Input type: {importedConfiguration.Type} ");
				return false;
			}

			return CopyDataToProgramConfiguration(confObj, importedConfiguration);
		}

		/// <summary>
		/// Any exception from Translate is swallowed and reported to the caller only as false.
		/// </summary>
		private Boolean CopyDataToProgramConfiguration(ConfigurationObject confObj, ConfigurationObject loadedObject)
		{
			try
			{
				confObj.Translate(loadedObject.Basis);
				return true;
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region Reading Process
		/// <summary>
		/// Shifts the text back by the negative key, then deserializes it with the shared settings;
		/// callers turn a null result into an exception.
		/// </summary>
		private static T DecryptAndDeserializeContent<T>(string hashedContent)
		{
			return JsonConvert.DeserializeObject<T>(hashedContent.CaesarCipher(-ModbusConfigurationInfo.ConfigurationHashKey), JsonSettings.Get());
		}

		private ConfigurationObject ProcessConfigurationFile(string headerLine, string data, ConfigurationObject parent = null)
		{
			Header header = FileHeaderReader.ParseHeader(headerLine);

			try
			{
				switch (header.FileType)
				{
					case "ModbusConfigurationInfo":
						return ProcessFullConfigurationFile(header, data);
					case "ModbusConfigurationInfoObject":
						return ProcessSingleConfigurationFile(header, data, parent);
					default:
						// Throwing here lands in the catch below, so an unknown file type is
						// reported like any other failed read.
						throw new ArgumentException("Invalid file type");
				}
			}
			catch (Exception ex)
			{
				Reporter.StatusError("Nie udało się odczytać konfiguracji z pliku");
				Reporter.LogError("Exception encountered while reading configuration from file", ex);
				return null;
			}
		}

		/// <summary>
		/// Without a parent, the entry is fetched from the database as a device rather than as a
		/// module.
		/// </summary>
		private ConfigurationObject ProcessSingleConfigurationFile(Header header, string data, ConfigurationObject parent = null)
		{
			if (!CheckFileIntegrity<ModbusConfigurationInfoObject>(data, header))
			{
				return null;
			}

			var deviceConfiguration = DecryptAndDeserializeContent<ModbusConfigurationInfoObject>(data)
				?? throw new ArgumentException("Could not deserialize configuration from file.");

			// A module is built under a new device of the parent's type, as a whole device's modules
			// are, since building its data can need its parent.
			ConfigurationObject module = this.ExtractConfigurationObjectFromInfo(deviceConfiguration, parent == null, parent == null ? null : ConfigurationObjectDatabase.GetDevice(parent.Type))
				?? throw new ArgumentException("Could not extract module from single configuration file.");
			
			TranslateAllBasises(module);
			return module;
		}

		private ConfigurationObject ProcessFullConfigurationFile(Header header, string data)
		{
			if (!CheckFileIntegrity<ModbusConfigurationInfo>(data, header))
			{
				return null;
			}

			var deviceConfigurationInfo = DecryptAndDeserializeContent<ModbusConfigurationInfo>(data)
				?? throw new ArgumentException("Could not deserialize configuration from file.");
			// The device's entry is built with isDevice true, and the named argument selects the
			// overload that attaches to an MLGBase.
			var device = ExtractConfigurationObjectFromInfo(deviceConfigurationInfo.Device, true, parentDevice: null) as MLGBase
				?? throw new ArgumentException("Could not extract device from configuration from file.");
			foreach (ConfigurationObject module in deviceConfigurationInfo.Children.Select(x => this.ExtractConfigurationObjectFromInfo(x, parentDevice: device)).ToArray())
				device.AddChild(module);

			if (!TranslateAllBasises(device))
			{
				return null;
			}
			return device;
		}

		// Extraction
		private ConfigurationObject ExtractConfigurationObjectFromInfo(ModbusConfigurationInfoObject objectInfo,
			bool isDevice = false, MLGBase parentDevice = null)
		{
			// The object is attached to its device before its Basis is built, so the data strategy
			// can reach the parent.
			var obj = PerformBaseExtraction(objectInfo, isDevice);
			parentDevice?.AddChild(obj);
			obj.Basis = this.ExtractSectorsDataOrFillFromDefault(objectInfo, obj);
			return obj;
		}

		/// <summary>
		/// Picks the data strategy from the object together with a parent type and attaches the
		/// object to nothing.
		/// </summary>
		private ConfigurationObject ExtractConfigurationObjectFromInfo(ModbusConfigurationInfoObject objectInfo,
			bool isDevice = false, Type parentType = null)
		{
			var obj = PerformBaseExtraction(objectInfo, isDevice);
			obj.Basis = this.ExtractSectorsDataOrFillFromDefault(objectInfo, obj, parentType);
			return obj;
		}

		/// <summary>
		/// All four Miscellaneous keys must be present and parsable. A missing key, an address or
		/// case number outside 0 to 255, or a malformed value throws, and ProcessConfigurationFile
		/// reports the error.
		/// </summary>
		private static ConfigurationObject PerformBaseExtraction(ModbusConfigurationInfoObject objectInfo, Boolean isDevice)
		{
			var obj = isDevice ? ConfigurationObjectDatabase.GetDevice(objectInfo.Type) : ConfigurationObjectDatabase.GetModule(objectInfo.Type);
			if (obj == null) throw new ArgumentException($"Could not find configuration object of type {objectInfo.Type}");
			obj.MetaData = objectInfo.Metadata;
			obj.Address = Byte.Parse(objectInfo.Miscellaneous["Address"]);
			obj.CaseNumber = Byte.Parse(objectInfo.Miscellaneous["CaseNumber"]);
			obj.IsDouble = Boolean.Parse(objectInfo.Miscellaneous["IsDouble"].ToLower());
			// The version must match the yyyy-MM-dd pattern exactly under the invariant culture.
			obj.ProgramVersion = DateTime.ParseExact(objectInfo.Miscellaneous["ProgramVersion"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
			return obj;
		}

		/// <summary>
		/// Wraps the file's sector bytes and the default ones in a reader; the strategy registered
		/// for the module builds the Basis list from them.
		/// </summary>
		private List<byte[]> ExtractSectorsDataOrFillFromDefault(ModbusConfigurationInfoObject objectInfo, ConfigurationObject module)
		{
			var defaultConfiguration = this.ReadDefaultModuleConfigurationFromDatabase(objectInfo.Type);
			IModbusOfflineConfigurationReader sectorsReader = new ModbusSectorsOfllineReader(
				new ReadOnlyDictionary<String, byte[]>(objectInfo.Data),
				new ReadOnlyDictionary<String, byte[]>(defaultConfiguration?.Data ?? new Dictionary<String, byte[]>()));
			return IOStrategies.Modbus.DataConstructionBank.DataStrategiesBank.Get(module).ConstructOfflineConfiguration(sectorsReader, module);
		}

		private List<byte[]> ExtractSectorsDataOrFillFromDefault(ModbusConfigurationInfoObject objectInfo, ConfigurationObject module, Type parentType)
		{
			var defaultConfiguration = this.ReadDefaultModuleConfigurationFromDatabase(objectInfo.Type);
			IModbusOfflineConfigurationReader sectorsReader = new ModbusSectorsOfllineReader(
				new ReadOnlyDictionary<String, byte[]>(objectInfo.Data),
				new ReadOnlyDictionary<String, byte[]>(defaultConfiguration?.Data ?? new Dictionary<String, byte[]>()));
			return IOStrategies.Modbus.DataConstructionBank.DataStrategiesBank.Get(module, parentType).ConstructOfflineConfiguration(sectorsReader, module);
		}

		//Database
		private ModbusConfigurationInfoObject ReadDefaultModuleConfigurationFromDatabase(Type type)
		{
			// Returns null for every type, so the sector readers above always get an empty default
			// dictionary.
			return null;
		}
		#endregion
	}
}
