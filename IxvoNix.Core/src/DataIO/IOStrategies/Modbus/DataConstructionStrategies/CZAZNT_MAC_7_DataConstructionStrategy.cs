/*
 * Builds the Modbus data layout for a MAC-7 module under a CZAZ_NT controller and delegates
 * reading and writing to DataConstructionStrategyBase. Each override follows the same sequence:
 * reject a null client, reject anything that is not a CZAZNT_MAC_7_Model with a CZAZNT_MLG parent,
 * rebuild the inherited _dataGroups field, then call the base method. That sequence holds for
 * online fetch and write, which carry an observer, set number and token, and for offline read and
 * write, which carry none of these. The layout is one IO sector per track, followed by the
 * inherited labels group.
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
    public class CZAZNT_MAC_7_DataConstructionStrategy : DataConstructionStrategyBase, IDataConstructor
    {
        
        public override async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            // The client is checked first, so a null client is reported even when obj is also
            // invalid.
            if (client == null) throw new ArgumentNullException(nameof(client));
            // The as cast turns both a null obj and an object of another model type into null, and
            // both are rejected by the next check.
            var model = obj as CZAZNT_MAC_7_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAC-7");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            // This assignment must come before the base call. Otherwise that call would run with
            // the groups left from the previous call on this instance.
            _dataGroups = CreateModuleDataGroups(model);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        public override async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MAC_7_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAC-7");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }
        

        /// <summary>
        /// The offline overrides validate and build groups exactly like the online ones, but return
        /// synchronously. The writer variant comes before the reader variant here, which has no
        /// effect on behaviour.
        /// </summary>
        public override bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MAC_7_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAC-7");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        public override List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            var model = obj as CZAZNT_MAC_7_Model;
            if (model == null)
                throw new ArgumentException("Given ConfigurationObject must be the type of MAC-7");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(model);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        #region Private methods

        private List<DataGroup> CreateModuleDataGroups(CZAZNT_MAC_7_Model model)
        {
            // The order is fixed: the track IO group comes first and the labels group second.
            return new List<DataGroup>(2)
            {
                CreateTracksConfigDataGroup(model),
                CreateLabelsDataGroup(model)
            };
        }

        private DataGroup CreateTracksConfigDataGroup(CZAZNT_MAC_7_Model model)
        {
            // The only difference from the MAC-6 layout is the third FunctionSector argument, 8
            // instead of 7. For example, with two tracks this yields sectors with indices 0 and 1,
            // labelled Track 1 and Track 2. The Select is lazy, so the address conversion, and any
            // OverflowException it raises for an out-of-range value, happens when the group's
            // sectors are enumerated.
            return DataGroup.Create("IO", Enumerable.Range(0, model.Tracks.Count)
                .Select(i => new FunctionSector(10000, 4, 8,
                    Convert.ToUInt16(model.Address), (ushort) i, 0, $"ANALOG IN, Track {i+1}")));
        }
        #endregion
    }
}
