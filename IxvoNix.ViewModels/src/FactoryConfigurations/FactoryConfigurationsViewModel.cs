/*
 * Offers factory default configurations for the current device and loads a chosen one into it.
 * Candidates come from two places: a database table read once at construction and filtered by
 * device ID and hardware type, and a directory source under the working directory that is listed
 * by device ID on each read of Configurations. DeviceChanged must set the current device first,
 * and until then the list is empty. Loading reads the file, verifies and resolves it against the
 * device's configuration object, resets the children, then copies data into the device and its
 * matching children.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO.FileHandlers;
using IxvoNix.Core.DataIO.FileHandlers.Services;
using IxvoNix.Core.Resolver;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.FactoryConfigurations
{
    public class FactoryConfigurationsViewModel : ViewModelBase
    {
        private const string CONFIGURATIONS_TABLE_NAME = "DEVICES_DEFAULT_CONFIGURATIONS";

        private ModuleBaseViewModel _currentDevice;
        private readonly IDefaultConfigurationSource _defaultConfigurationSource;
        /// <summary>
        /// Snapshot of the database table taken in the constructor, so later changes to the table
        /// are not seen by this instance.
        /// </summary>
        private readonly FactoryConfiguration[] _allAvailableConfigurrations;

        /// <summary>
        /// Recomputed on every read, so it reflects the device last passed to DeviceChanged and any
        /// directory entries added since.
        /// </summary>
        public FactoryConfiguration[] Configurations => GatherAvailableFactoryConfigurations(_currentDevice);
        public ParameterizedAsyncRelayCommand<FactoryConfiguration> LoadFactoryConfigurationCommand { get; }

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check, and receives the
        /// modules reported by the resolver's exception.
        /// </summary>
        public event EventHandler<ResolverModuleInfo[]> ConfigurationIncompatibleError = (sender, e) => { };


        public FactoryConfigurationsViewModel()
        {
            _allAvailableConfigurrations = ReadAvailableConfigurationsFromDatabase();
            _defaultConfigurationSource = TryCreateDefaultConfigurationSource();
            LoadFactoryConfigurationCommand = new ParameterizedAsyncRelayCommand<FactoryConfiguration>(LoadFactoryConfiguration);
        }


        #region Configuration Managment
        /// <summary>
        /// Database entries come first, followed by directory entries converted to
        /// FactoryConfiguration. For example, a device with ID 5 and hardware type 2 gets database
        /// rows with TargetId 5 and Version 2, then every directory entry listed for ID 5.
        /// </summary>
        private FactoryConfiguration[] GatherAvailableFactoryConfigurations(ModuleBaseViewModel currentDevice)
        {
            if (currentDevice is null)
            {
                return Array.Empty<FactoryConfiguration>();
            }

            IDefaultConfigurationInfo[] fileConfigurations = GetDefaultConfigurationsFromFile(currentDevice);
            return GetDefaultConfigurationsFromDatabase(currentDevice)
                .Concat(fileConfigurations.Select(ConvertToFactoryConfigurationObject))
                .ToArray();
        }

        /// <summary>
        /// Returns null instead of throwing when the service cannot be created, which makes
        /// GetDefaultConfigurationsFromFile fall back to an empty array.
        /// </summary>
        private IDefaultConfigurationSource TryCreateDefaultConfigurationSource()
        {
            try
            {
                var configDirPath = Path.Combine(Directory.GetCurrentDirectory(), "Data", "Konfiguracje");
                return new DeviceDefaultConfigurationService(configDirPath);
            }
            catch (Exception ex)
            {
                Reporter.LogError("Could not create or open default configurations directory.", ex);
                return null;
            }
        }

        private FactoryConfiguration[] ReadAvailableConfigurationsFromDatabase()
        {
            IEnumerable<FactoryConfiguration> record = IxvoNixDatabaseConnection.Read<FactoryConfiguration>(CONFIGURATIONS_TABLE_NAME);
            // A null result from the database read becomes an empty array, so the later filtering
            // never sees null.
            return record?.ToArray() ?? Array.Empty<FactoryConfiguration>();
        }
        #endregion

        #region Factory Configuration Loading
        private async Task LoadFactoryConfiguration(FactoryConfiguration factoryConfiguration)
        {
            if (factoryConfiguration is null)
            {
                throw new ArgumentException("Factory configuration object cannot be null.");
            }

            // Locating and reading the file happen outside the try block, so exceptions there
            // propagate to the command instead of setting the error status.
            FileInfo fileInfo = GetConfigurationFilePath(factoryConfiguration);
            IConfigurationReader reader = ConfigurationReaderService.Get(factoryConfiguration.TargetName);
            ConfigurationObject configFromFile = await reader.ReadAsync(fileInfo);

            try
            {
                // Verify is called before ResolveAsync, and a ResolverException from either one
                // goes to the handler that raises ConfigurationIncompatibleError.
                IConfigurationResolver resolver = ConfigurationResolverBank.Get(_currentDevice.ConfObj.Type);
                resolver.Verify(configFromFile, _currentDevice.ConfObj);
                await resolver.ResolveAsync(configFromFile, _currentDevice.ConfObj);

                _currentDevice.ResetChildren();
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Domyślna konfiguracja została wczytana");
                
                TranslateDataFromFile(_currentDevice.ConfObj, configFromFile, reader);
            }
            catch (ResolverException ex)
            {
                ConfigurationIncompatibleError(this, ex.Modules);
            }
            catch
            {
                // Any other exception, including one thrown during translation, only sets an error
                // status and is not rethrown.
                Reporter.Status(APPLICATION_STATUS.ERROR, "Nie udało się załadować domyślnej konfiguracji");
            }
        }

        /// <summary>
        /// Merges the top-level object, then each program child with the first file child that has
        /// the same Address and Type. Program children without a match keep their data, and file
        /// children with no counterpart are ignored.
        /// </summary>
        private void TranslateDataFromFile(ConfigurationObject programConfigurationDevice, ConfigurationObject fileConfigurationDevice, IConfigurationReader reader)
        {
            MergeModulesData(programConfigurationDevice, fileConfigurationDevice);

            foreach(ConfigurationObject child in programConfigurationDevice.Children)
            {
                var fileChild = fileConfigurationDevice.Children.FirstOrDefault(fileChild => fileChild.Address == child.Address && fileChild.Type == child.Type);
                if (fileChild != null)
                {
                    MergeModulesData(child, fileChild);
                }
            }
        }

        /// <summary>
        /// Copies the file object's Basis into the program object through Translate, then sets the
        /// program object to IN_SYNC.
        /// </summary>
        private void MergeModulesData(ConfigurationObject programObject, ConfigurationObject fileObject)
        {
            programObject.Translate(fileObject.Basis);
            programObject.ChangeState(DEVICE_STATE.IN_SYNC);
        }

        /// <summary>
        /// An empty or whitespace Path means the content is stored in the database, so it is
        /// fetched by TargetId and Version and written to a temporary file; otherwise Path is used
        /// as is.
        /// </summary>
        private FileInfo GetConfigurationFilePath(FactoryConfiguration factoryConfiguration)
        {
            if (string.IsNullOrWhiteSpace(factoryConfiguration.Path))
            {
                var fileContent = IxvoNixDatabaseConnection.ReadDefaultConfiguration(CONFIGURATIONS_TABLE_NAME, factoryConfiguration.TargetId, factoryConfiguration.Version);
                return CreateTemporaryConfigurationFile(fileContent);
            }

            return new FileInfo(factoryConfiguration.Path);
        }

        /// <summary>
        /// Writes the content under a random name in the system temp directory; any exception
        /// yields null instead of propagating.
        /// </summary>
        private FileInfo CreateTemporaryConfigurationFile(string fileContent)
        {
            try
            {
                var filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

                using var outputFile = new StreamWriter(filePath);
                outputFile.Write(fileContent);
                outputFile.Flush();

                return new FileInfo(filePath);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion


        /// <summary>
        /// Only stores the device, and Configurations picks it up on its next read; the signature
        /// fits an EventHandler&lt;ModuleBaseViewModel&gt; subscription.
        /// </summary>
        public void DeviceChanged(object sender, ModuleBaseViewModel newDevice)
        {
            _currentDevice = newDevice;
        }


        #region Helpers
        private FactoryConfiguration[] GetDefaultConfigurationsFromDatabase(ModuleBaseViewModel newDevice)
        {
            return _allAvailableConfigurrations.Where(
                    x => x.TargetId == newDevice.ConfObj.ID &&
                    x.Version == newDevice.ConfObj.HardwareType
                ).ToArray();
        }

        /// <summary>
        /// Returns an empty array when the directory service could not be created.
        /// </summary>
        private IDefaultConfigurationInfo[] GetDefaultConfigurationsFromFile(ModuleBaseViewModel newDevice)
        {
            if (_defaultConfigurationSource != null)
            {
                return _defaultConfigurationSource
                    .List(newDevice.ConfObj.ID)
                    .ToArray();
            }

            return Array.Empty<IDefaultConfigurationInfo>();
        }

        /// <summary>
        /// Maps Description to Name, Identificator to TargetId and Name to TargetName, and
        /// TargetName later selects the configuration reader.
        /// </summary>
        private FactoryConfiguration ConvertToFactoryConfigurationObject(IDefaultConfigurationInfo info)
        {
            return new FactoryConfiguration
            {
                Name = info.Description,
                TargetId = info.Identificator,
                TargetName = info.Name,
                Version = info.Version,
                Path = info.Path
            };
        }
        #endregion
    }
}
