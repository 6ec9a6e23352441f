/*
 * Builds the Modbus layout for an MKM module under a CZAZ_NT controller and delegates reading and
 * writing to DataConstructionStrategyBase. Each of the four overrides checks the client, the
 * object's type and its parent, replaces the inherited _dataGroups field, and then calls the base
 * method. The layout is a single IO group with exactly four port sectors; there is no labels
 * group. The group builders take the plain ConfigurationObject, because only its Address is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies.Modbus;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies
{
    public class CZAZNT_MKM_DataConstructionStrategy : DataConstructionStrategyBase, IDataConstructor
    {
        #region Implementation of IDataConstructor

        public override async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            // An is test is used because the typed model is never needed afterwards. A null obj
            // fails this test and throws ArgumentException.
            if (!(obj is CZAZNT_MKM_Model))
                throw new ArgumentException("Given ConfigurationObject must be the type of MKM");
            // A null Parent also fails the is test, so an unattached MKM is rejected here.
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            // The field is overwritten on each call, so the port layout always reflects the
            // Address of the obj passed in now.
            _dataGroups = CreateModuleDataGroups(obj);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        public override async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client,
            ConfigurationObject obj, IProgressObserver observer, int setNum, CancellationToken ct)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (!(obj is CZAZNT_MKM_Model))
                throw new ArgumentException("Given ConfigurationObject must be the type of MKM");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(obj);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        public override List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (!(obj is CZAZNT_MKM_Model))
                throw new ArgumentException("Given ConfigurationObject must be the type of MKM");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(obj);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        public override bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client,
            ConfigurationObject obj)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (!(obj is CZAZNT_MKM_Model))
                throw new ArgumentException("Given ConfigurationObject must be the type of MKM");
            if (!(obj.Parent is CZAZNT_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT");
            _dataGroups = CreateModuleDataGroups(obj);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        #endregion

        #region Private methods

        private List<DataGroup> CreateModuleDataGroups(ConfigurationObject obj)
        {
            // The capacity is one because an MKM has only the ports group. Unlike the other
            // CZAZ_NT modules, no labels group is added.
            return new List<DataGroup>(1)
            {
                CreatePortsDataGroup(obj)
            };
        }

        private DataGroup CreatePortsDataGroup(ConfigurationObject obj)
        {
            // Enumerable.Range(1, 4) yields 1, 2, 3, 4, so the sector index and the label both
            // start at one: Port 1 to Port 4. Track-based strategies, by contrast, use a
            // zero-based index. The count is fixed and does not depend on the model. The address
            // conversion is deferred with the Select and throws OverflowException for a numeric
            // Address outside 0 to 65535.
            return DataGroup.Create("IO", Enumerable.Range(1,4)
                .Select(i => new FunctionSector(10000, 6, 5,
                    Convert.ToUInt16(obj.Address), (ushort) i, 0, $"MKM, Port {i}")));
        }
        #endregion
    }
}
