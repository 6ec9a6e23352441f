/*
 * Builds the Modbus layout for an MVA module under a CZAZ_NT controller and delegates reading and
 * writing to DataConstructionStrategyBase. Each of the four overrides rejects a null client, a
 * non-MVA object and a non-CZAZNT_MLG parent. It then stores freshly built groups in the inherited
 * _dataGroups field before calling the matching base method. The layout is one IO sector per
 * track, followed by the inherited labels group. Because _dataGroups is shared instance state,
 * every call overwrites the groups from the previous one.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies
{
    public class CZAZNT_MVA_DataConstructionStrategy : DataConstructionStrategyBase, IDataConstructor
    {
        
        public override async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            // A null obj and an object of another module type both become null here and throw
            // ArgumentException.
            var model = obj as CZAZNT_MVA_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MVA");
            // The parent check comes after the type check, so a wrong module type is reported
            // first even when the parent is also wrong.
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            // Must precede the base call, so that the call is made with this model's groups rather
            // than stale ones.
            _dataGroups = CreateModuleDataGroups(model);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        public override async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MVA_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MVA");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        /// <summary>
        /// The offline reader and writer repeat the same guards and group building synchronously,
        /// without an observer, set number or token.
        /// </summary>
        public override List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MVA_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MVA");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        public override bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MVA_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MVA");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return base.ConstructOfflineConfiguration(client, obj);
        }
        
        #region Private methods

        /// <summary>
        /// The IO group comes first and the labels group second.
        /// </summary>
        private List<DataGroup> CreateModuleDataGroups(CZAZNT_MVA_Model model)
        {
            return new List<DataGroup>(2)
            {
                CreateIoDataGroup(model),
                CreateLabelsDataGroup(model)
            };
        }

        /// <summary>
        /// Static because it reads only the model passed in and no instance state.
        /// </summary>
        private static DataGroup CreateIoDataGroup(CZAZNT_MVA_Model model)
        {
            // With four tracks, i takes the values 0 to 3 and the labels read Track 1 to Track 4.
            // An empty Tracks list gives no sectors. The sequence is lazy, so Convert.ToUInt16 on
            // the address runs only when the sectors are enumerated.
            var sectors = Enumerable.Range(0, model.Tracks.Count)
                .Select(i => new FunctionSector(10000, 4, 3,
                    Convert.ToUInt16(model.Address), (ushort) i, 0, $"IN VAMP, Track {i + 1}"));
            // The deferred sequence is passed directly to DataGroup.Create.
            return DataGroup.Create("IO", sectors);
        }
        #endregion
    }
}
