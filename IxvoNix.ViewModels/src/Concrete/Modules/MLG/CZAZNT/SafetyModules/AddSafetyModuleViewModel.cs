/*
 * Builds the list of safety modules a user can add and turns the user's choice into a
 * SafetyModuleBase held in Result. Each module identity read from the CZAZNT_SAFETY_MODULES table
 * is paired with the default configurations whose Identificator matches its Id. Either Confirm
 * overload assigns Result and returns whether it is non-null, so Result is meaningful once Confirm
 * has returned true.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.DataIO.FileHandlers;
using IxvoNix.Core.DataIO.FileHandlers.SafetyModules;
using IxvoNix.ViewModels.Base;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules
{
    public class AddableSafetyModuleBinding : ObservableModel
    {
        public SafetyModuleIdentificator Represented { get; set; }
        public IDefaultConfigurationInfo[] AvailableConfigurations { get; set; }
        /// <summary>
        /// The Length check needs a non-null array; the constructor always sets one, which is empty
        /// when no configuration matched.
        /// </summary>
        public bool HasDefaultConfigurations => AvailableConfigurations.Length != 0;
        public AddableSafetyModuleBinding(SafetyModuleIdentificator identificator, IEnumerable<IDefaultConfigurationInfo> configurations)
        {
            Represented = identificator;
            AvailableConfigurations = configurations.ToArray();
        }
    }

    public class AddSafetyModuleViewModel : ViewModelBase
    {
        private IReadOnlyCollection<AddableSafetyModuleBinding> modules;
        public IReadOnlyCollection<AddableSafetyModuleBinding> Modules
        {
            get => modules;
            set
            {
                SetProperty(ref modules, value);
            }
        }
        public SafetyModuleBase Result { get; private set; }

        public AddSafetyModuleViewModel(IDefaultConfigurationInfo[] defaultConfigurationInfos)
        {
            var safMs = IxvoNixDatabaseConnection.Read<SafetyModuleIdentificator>("CZAZNT_SAFETY_MODULES").ToList();

            Modules = safMs.Select(i =>
            {
                // A module with no matching configuration gets an empty array, and a configuration
                // whose Identificator matches no module's Id appears under no module.
                return new AddableSafetyModuleBinding(i, defaultConfigurationInfos.Where(x => x.Identificator == i.Id));
            }).ToList().AsReadOnly();
        }

        public bool Confirm(SafetyModuleIdentificator ident)
        {
            // The default-configured instance is tried first; the plain factory result is used
            // only when CreateDefault returns null.
            var result = SafetyModuleFactory.CreateDefault(ident.Id) ?? SafetyModuleFactory.Create(ident.Id);
            // Result is assigned even when null, so a failed Confirm clears an earlier choice.
            return (Result = result) != null;
        }

        public bool Confirm(IDefaultConfigurationInfo config)
        {
            var result = SafetyModuleConfigurationReader.ReadFile(config.Path);
            return (Result = result) != null;
        }
    }
}
