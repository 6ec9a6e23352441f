using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.ViewModels.Base;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service
{
    /// <summary>
    /// Page for a module attached directly to the computer, with no device in front of it: the
    /// link is chosen and scanned through the embedded connection provider, the module answering
    /// on it is built from the module database, and a device able to hold that module is built to
    /// stand in front of it. Both are handed on through ModuleConnected.
    /// </summary>
    public class ModuleConnectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised with the stand-in device and the connected module, whose connection is set.
        /// </summary>
        public event Action<MLGBase, ConfigurationObject> ModuleConnected;

        public ConnectionProviderViewModel ConnectionProvider { get; }

        public ModuleConnectionViewModel()
        {
            ConnectionProvider = new ConnectionProviderViewModel(ConnectWithModuleAsync);
        }

        private async Task<bool> ConnectWithModuleAsync(DeviceConnection connection)
        {
            if (!await connection.Start())
            {
                Reporter.StatusError(UserMessages.FailedToOpenConnection);
                return false;
            }

            if (ConfigurationObjectDatabase.GetModulePrototype(connection.ResolvedID) == null)
            {
                Reporter.StatusError(UserMessages.FailedToOpenConnection);
                Reporter.LogError($"In {nameof(ModuleConnectionViewModel)}, no module of id {connection.ResolvedID} in the database");
                return false;
            }
            ConfigurationObject module = ConfigurationObjectDatabase.GetModule(connection.ResolvedID);

            // The first device whose configuration may hold this kind of module stands in front.
            MLGBase devicePrototype = ConfigurationObjectDatabase.GetAllDevices()
                .OfType<MLGBase>()
                .FirstOrDefault(d => ConfigurationObjectDatabase.GetAvailableModules(d).Any(m => m.GetType() == module.GetType()));
            if (devicePrototype == null)
            {
                Reporter.StatusError(UserMessages.FailedToOpenConnection);
                Reporter.LogError($"In {nameof(ModuleConnectionViewModel)}, no device can hold module {module.GetType().Name}");
                return false;
            }

            // The module is addressed where the scan found it answering, as the tree fetchers address theirs.
            module.Address = connection.DeviceInterfaceAddress;
            module.ChangeConnection(connection);
            module.Connection.FieldID = module.Address;
            ModuleConnected?.Invoke(ConfigurationObjectDatabase.GetDevice(devicePrototype.GetType()), module);
            return true;
        }
    }
}
