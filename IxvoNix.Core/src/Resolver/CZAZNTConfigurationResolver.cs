/*
 * Resolver variant that accepts a local and a device configuration even when their modules differ.
 * Verify still runs the base module comparison, which fills the base class's list of matched
 * pairs, but ignores its results and only compares Type. ResolveAsync checks that both inputs are
 * MLGBase objects of the same runtime type, marks every device module as virtual and merges
 * through the base class. It does not run the comparison itself, so Verify must be called first on
 * the same instance. Otherwise the stored pairs are empty or stale, and an empty list leaves the
 * device with no modules after binding.
 */
using System.Threading.Tasks;

namespace IxvoNix.Core.Resolver
{
    /// <summary>
    /// Resolver konfiguracji MLG CZAZNT
    /// Różni się od domyślnego resolvera tym, że nie wymaga zgodności modułów,
    /// a moduły odczytane z urządzenia oznacza jako wirtualne.
    /// </summary>
    public class CZAZNTConfigurationResolver : StandardConfigurationResolver
    {
        public override bool Verify(ConfigurationObject localConfig, ConfigurationObject remoteConfig)
        {
            // The returned status list is discarded; the call matters only because it refills the
            // stored pairs that ResolveAsync later merges.
            CheckIfConfigurationsAreCompatible(localConfig, remoteConfig);

            return localConfig.Type == remoteConfig.Type;
        }

        public override async Task<ConcreteModels.MLG.MLGBase> ResolveAsync(ConfigurationObject localConfig, ConfigurationObject remoteConfig)
        {
            if (!(localConfig is ConcreteModels.MLG.MLGBase localDevice)
               || !(remoteConfig is ConcreteModels.MLG.MLGBase remoteDevice))
            {
                throw new System.ArgumentException("Invalid input parameters for resolving.");
            }

            if (localDevice.GetType() != remoteDevice.GetType())
                throw new System.ArgumentException($"Resolver's input objects are not same type.");

            // This runs before merging, so MergeRemoteAndLocalModules copies IsVirtual = true onto
            // every matched local module.
            foreach (var module in remoteConfig.Children)
                module.IsVirtual = true;

            return await MergeModulesAndDevice(localDevice, remoteDevice);
        }
    }
}
