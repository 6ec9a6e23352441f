/*
 * Builds the sector layout for an MWE module of a CZAZNT unit and leaves the reading and writing
 * to the base strategy. Each of the four entry points checks the client and checks that obj is a
 * CZAZNT_MWE_Model whose Parent is a CZAZNT_MLG. It then rebuilds _dataGroups from the model and
 * only after that calls the base method, which walks exactly those groups. Because the layout is
 * rebuilt on every call, it follows the model's current track count and address.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.Progress;
using System.Threading.Tasks;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.DataIO.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies
{
    public class CZAZNT_MWE_DataConstructionStrategy : DataConstructionStrategyBase, IDataConstructor
    {
        #region IDataConstructor implementation

        public override async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, int setNum, System.Threading.CancellationToken ct)
        {
            // All checks run before _dataGroups is replaced, so a rejected call leaves the
            // previous layout in place.
            if (client == null) { throw new ArgumentNullException("client"); }

            var mweModel = obj as CZAZNT_MWE_Model;
            if (mweModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of MWE"); }
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            // This must come before the base call, because the base method reads _dataGroups and
            // would otherwise use whatever layout an earlier call left there.
            _dataGroups = CreateModuleDataGroups(mweModel);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        public override async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, int setNum, System.Threading.CancellationToken ct)
        {
            if (client == null) { throw new ArgumentNullException("client"); }

            var mweModel = obj as CZAZNT_MWE_Model;
            if (mweModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of MWE"); }
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            _dataGroups = CreateModuleDataGroups(mweModel);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        public override List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client, ConfigurationObject obj)
        {
            if (client == null) { throw new ArgumentNullException("client"); }

            var mweModel = obj as CZAZNT_MWE_Model;
            if (mweModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of MWE"); }
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            _dataGroups = CreateModuleDataGroups(mweModel);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        public override bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client, ConfigurationObject obj)
        {
            if (client == null) { throw new ArgumentNullException("client"); }

            var mweModel = obj as CZAZNT_MWE_Model;
            if (mweModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of MWE"); }
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            _dataGroups = CreateModuleDataGroups(mweModel);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        #endregion

        private List<DataGroup> CreateModuleDataGroups(CZAZNT_MWE_Model mweModel)
        {
            // IO comes before LBL. The base lays out half-page records in group order for reads
            // and writes alike, so swapping the groups would shift every record index in Basis.
            return new List<DataGroup>(2)
            {
                CreateIoDataGroup(mweModel),
                CreateLabelsDataGroup(mweModel),
            };
        }

        private static DataGroup CreateIoDataGroup(CZAZNT_MWE_Model mweModel)
        {
            // One input sector per track, indexed from 0 with 1-based names: three tracks give
            // sectors 0, 1 and 2, named "IN, Track 1" to "IN, Track 3". A model with no tracks
            // gets an empty IO group. Convert.ToUInt16 throws OverflowException for an address
            // outside 0 to 65535.
            var ioSectors = Enumerable
                .Range(0, mweModel.Tracks.Count)
                .Select(i => new FunctionSector(10000, 4, 3, Convert.ToUInt16(mweModel.Address), (ushort)i, 0, $"IN, Track {i + 1}", false, false, 0));

            return DataGroup.Create("IO", ioSectors);
        }
    }
}
