/*
 * Builds the Modbus layout for a MAN module under a CZAZ_NT controller and delegates reading and
 * writing to DataConstructionStrategyBase. Each of the four overrides rejects a null client, a
 * non-MAN object and a parent that is not CZAZNT_MLG. It then replaces the inherited _dataGroups
 * field and calls the matching base method. The layout is a fixed PARAM group with one sector,
 * followed by the inherited labels group. Unlike the track-based strategies, nothing in the PARAM
 * group depends on the model's values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using IxvoNix.Core.ConcreteModels.MAN;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies
{
    public class CZAZNT_MAN_DataConstructionStrategy : DataConstructionStrategyBase, IDataConstructor
    {
        #region Implementation of IDataConstructor

        public override async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            // The client is validated before obj, so a null client takes precedence over a wrong
            // or missing model.
            if (client == null) throw new ArgumentNullException(nameof(client));
            // A null obj gives a null model here, so it throws ArgumentException, not
            // ArgumentNullException.
            var model = obj as CZAZNT_MAN_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAN");
            // A MAN whose Parent is null or of another controller type is rejected here before any
            // groups are built.
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            // The groups are replaced on every call, so the base method never sees groups built
            // for a different module by an earlier call on this instance.
            _dataGroups = CreateModuleDataGroups(model);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        public override async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MAN_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAN");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        #endregion

        /// <summary>
        /// The offline reader and writer apply the same guards and group building as the online
        /// methods, with no progress observer or cancellation token.
        /// </summary>
        public override List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MAN_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAN");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        public override bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MAN_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAN");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        #region Private methods

        private List<DataGroup> CreateModuleDataGroups(CZAZNT_MAN_Model model)
        {
            // The PARAM group comes first and the labels group second.
            return new List<DataGroup>(2)
            {
                CreateParametersDataGroup(model),
                CreateLabelsDataGroup(model)
            };
        }

        private DataGroup CreateParametersDataGroup(CZAZNT_MAN_Model model)
        {
            // Every argument is a constant. The model's address and tracks are not read, so every
            // MAN gets the same parameter sector regardless of its configuration.
            return DataGroup.Create("PARAM", new FunctionSector(60000, 0x5c, 0x2, 0x0, 0x3, 0, "Analog parameters"));
        }
        #endregion
    }
}
