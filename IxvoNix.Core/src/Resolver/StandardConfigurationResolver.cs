/*
 * Compares the modules of a local configuration with those read from the device and, when every
 * module pairs up, merges the device data into the local objects.
 * CheckIfConfigurationsAreCompatible groups children by ID, pairs them by position within each
 * group and records a status for each one. It also stores the pairs in an instance field that
 * MergeModulesAndDevice reads later. Verify and ResolveAsync both run this check and throw
 * ResolverException if any module is unpaired. The merge copies device-side address, identity,
 * password and connection data onto the local objects and rebinds the modules in address order.
 * Because of the stored pairs, one instance should not run two resolutions at once.
 */
using IxvoNix.Core.ConcreteModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.Core.Resolver
{
    /// <summary>
    /// Domyślny resolver konfiguracji: porównuje moduły konfiguracji lokalnej i odczytanej z urządzenia,
    /// a przy ich zgodności scala je z urządzeniem.
    /// </summary>
    public class StandardConfigurationResolver : IConfigurationResolver
    {
        /// <summary>
        /// Holds (local, remote) pairs. It is cleared and refilled by every compatibility check and
        /// read by the merge, and it is shared across callers because the bank reuses one instance.
        /// </summary>
        private readonly List<(ConfigurationObject, ConfigurationObject)> _matchedObjects = new List<(ConfigurationObject, ConfigurationObject)>();

        /// <summary>
        /// Returns true or throws; it never returns false. A wrong input type or a type mismatch
        /// throws ArgumentException before any module is compared.
        /// </summary>
        public virtual bool Verify(ConfigurationObject localConfig, ConfigurationObject remoteConfig)
        {
            if (!(localConfig is ConcreteModels.MLG.MLGBase localDevice)
               || !(remoteConfig is ConcreteModels.MLG.MLGBase remoteDevice))
            {
                throw new System.ArgumentException("Invalid input parameters for resolving.");
            }

            if (localDevice.GetType() != remoteDevice.GetType())
                throw new System.ArgumentException($"Resolver's input objects are not same type.");

            var moduleInfoTupleList = CheckIfConfigurationsAreCompatible(localConfig, remoteConfig);

            if (moduleInfoTupleList.Any(x => x.Status != ResolverStatus.Exists))
                throw new ResolverException("Configurations incompatible!", moduleInfoTupleList);

            return true;
        }

        public virtual async Task<ConcreteModels.MLG.MLGBase> ResolveAsync(ConfigurationObject localConfig, ConfigurationObject remoteConfig)
        {
            if (!(localConfig is ConcreteModels.MLG.MLGBase localDevice)
               || !(remoteConfig is ConcreteModels.MLG.MLGBase remoteDevice))
            {
                throw new System.ArgumentException("Invalid input parameters for resolving.");
            }

            if (localDevice.GetType() != remoteDevice.GetType())
                throw new System.ArgumentException($"Resolver's input objects are not same type.");

            var moduleInfoTupleList = CheckIfConfigurationsAreCompatible(localConfig, remoteConfig);

            if (moduleInfoTupleList.Any(x=>x.Status != ResolverStatus.Exists))
                throw new ResolverException("Configurations incompatible!", moduleInfoTupleList);

            return await MergeModulesAndDevice(localDevice, remoteDevice);
        }

        /// <summary>
        /// Modules are merged first, then the device, then they are bound. Each step returns the
        /// object it was given, so mergedDevice and newLocalDevice are both localDevice.
        /// </summary>
        protected async Task<ConcreteModels.MLG.MLGBase> MergeModulesAndDevice(ConcreteModels.MLG.MLGBase localDevice, ConcreteModels.MLG.MLGBase remoteDevice)
        {
            var mergedModules = await MergeRemoteAndLocalModules(_matchedObjects);
            var mergedDevice = MergeRemoteAndLocalDevice(remoteDevice, localDevice);
            var newLocalDevice = BindModulesWithTheDevice(mergedDevice, mergedModules);

            // Connection must be references from visible tab
            mergedDevice.ChangeConnection(remoteDevice.Connection);

            return newLocalDevice;
        }

        /// <summary>
        /// Children are snapshotted with ToArray before removal, because removing from the live
        /// collection while enumerating it would break the enumeration. The new children are then
        /// added in ascending address order, using the addresses just copied from the device. In
        /// the CZAZNT path, unmatched local modules are dropped here and unmatched device modules
        /// are never added.
        /// </summary>
        protected ConcreteModels.MLG.MLGBase BindModulesWithTheDevice(ConcreteModels.MLG.MLGBase parent, ConfigurationObject[] children)
        {
            foreach (var module in parent.Children.ToArray())
                parent.RemoveChild(module);

            foreach (var module in children.OrderBy(x => x.Address))
                parent.AddChild(module);

            return parent;
        }

        /// <summary>
        /// Overwrites the local object's device-reported fields with the remote values, marks it
        /// connected and returns the same local object.
        /// </summary>
        protected ConcreteModels.MLG.MLGBase MergeRemoteAndLocalDevice(ConcreteModels.MLG.MLGBase remoteDevice, ConcreteModels.MLG.MLGBase localDevice)
        {
            localDevice.Address = remoteDevice.Address;
            localDevice.Time = remoteDevice.Time;
            localDevice.LevelOnePassword = remoteDevice.LevelOnePassword;
            localDevice.LevelTwoPassword = remoteDevice.LevelTwoPassword;
            localDevice.SerialNumber = remoteDevice.SerialNumber;
            localDevice.ProgramVersion = remoteDevice.ProgramVersion;

            localDevice.ChangeState(DEVICE_STATE.CONNECTED);
            localDevice.ChangeConnection(remoteDevice.Connection);

            return localDevice;
        }

        /// <summary>
        /// Updates each local module in place from its paired remote module. An UnknownModule is
        /// disabled but still kept in the result, and the result has one entry per pair.
        /// </summary>
        protected virtual async Task<ConfigurationObject[]> MergeRemoteAndLocalModules(List<(ConfigurationObject, ConfigurationObject)> matchedObjects)
        {
            var mergedModules = new List<ConfigurationObject>(matchedObjects.Count);

            foreach(var (local, remote) in matchedObjects)
            {
                local.Address = remote.Address;
                local.OrderNum = remote.OrderNum;
                local.IsVirtual = remote.IsVirtual;

                local.ChangeState(DEVICE_STATE.CONNECTED);

                if (local is UnknownModule module)
                    await local.Disable();

                mergedModules.Add(local);
            }

            return mergedModules.ToArray();
        }

        protected List<ResolverModuleInfo> CheckIfConfigurationsAreCompatible(ConfigurationObject localConfig, ConfigurationObject remoteConfig)
        {
            _matchedObjects.Clear();

            var result = new List<ResolverModuleInfo>();
            // Pairing is by position within each ID group, following the order of Children. For
            // example, remote [A at address 1, A at address 2] and local [A] pair the local A with
            // address 1 as Exists, then report the remote A at address 2 as NotFoundInProgram.
            var remoteModulesByType = remoteConfig.Children.GroupBy(x => x.ID).ToArray();
            var localModulesByType = localConfig.Children.GroupBy(x => x.ID).ToArray();

            foreach (var moduleTypeId in GetExistingModuleTypeIds(remoteModulesByType, localModulesByType))
            {
                // An ID present on only one side yields an empty array for the other side, so all
                // of its modules fall into the unmatched branches below.
                var remoteModules = remoteModulesByType.FirstOrDefault(x => x.Key == moduleTypeId)?.ToArray() ?? Array.Empty<ConfigurationObject>();
                var localModules = localModulesByType.FirstOrDefault(x => x.Key == moduleTypeId)?.ToArray() ?? Array.Empty<ConfigurationObject>();

                // The loop runs to the longer of the two arrays, so every module of this ID gets
                // exactly one status entry.
                for (var i = 0; i < remoteModules.Length || i < localModules.Length; i++)
                {
                    if (i < remoteModules.Length && i < localModules.Length)
                    {
                        _matchedObjects.Add((localModules[i], remoteModules[i]));
                        result.Add(new ResolverModuleInfo(localModules[i].TypeIdent, ResolverStatus.Exists, remoteModules[i].Address));
                    }
                    else if (i < remoteModules.Length && i >= localModules.Length)
                    {
                        result.Add(new ResolverModuleInfo(remoteModules[i].TypeIdent, ResolverStatus.NotFoundInProgram, remoteModules[i].Address));
                    }
                    else if (i >= remoteModules.Length && i < localModules.Length)
                    {
                        result.Add(new ResolverModuleInfo(localModules[i].TypeIdent, ResolverStatus.NotFoundInDevice));
                    }
                }
            }

            return result;
        }

        protected static IEnumerable<int> GetExistingModuleTypeIds(IGrouping<int, ConfigurationObject>[] remoteModulesByType, IGrouping<int, ConfigurationObject>[] localModulesByType)
        {
            // Yields each module ID once, device IDs first, so IDs found on only one side are
            // still checked.
            return remoteModulesByType.Select(x => x.Key).Concat(localModulesByType.Select(x => x.Key)).Distinct();
        }

        /* remote modules: DO_24, DO_24, DI_16
         * local modules: DO_24, DO_24, DO_24
         * -----------------------------------
         * DO_24 => match: DO_24, DO_24; missing remote: DO_24
         */
    }
}
