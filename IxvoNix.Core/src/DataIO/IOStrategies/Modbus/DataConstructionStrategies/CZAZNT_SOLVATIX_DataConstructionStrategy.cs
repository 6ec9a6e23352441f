/*
 * Lays out the Modbus sectors of a SOLVATIX module under a CZAZNT_MLG and leaves reading and
 * writing them to DataConstructionStrategyBase. Each of the four entry points checks the client,
 * the model type and the parent, then rebuilds _dataGroups from the model and calls the matching
 * base method with the same arguments. The base walks the groups in list order, so IO sectors come
 * first, then the module names sector and the label sectors. _dataGroups is the only state, and it
 * must be set before each base call.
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
using Common.Library;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.DataIO.Interfaces;

namespace IxvoNix.Core.DataIO.IOStrategies.Modbus.DataConstructionStrategies
{
    /// <summary>
    /// Strategy for an SOLVATIX module; it is the same as MWE except that its IO sectors use function
    /// code 4 and are named OUT.
    /// </summary>
    public class CZAZNT_SOLVATIX_DataConstructionStrategy : DataConstructionStrategyBase, IDataConstructor
    {
        #region IDataConstructor implementation

        /// <summary>
        /// Reads every sector of the module from the device and returns them as 22-byte half-page
        /// records, IO records first and labels after.
        /// </summary>
        public override async Task<List<byte[]>> ConstructConfiguration(IModbusConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, int setNum, System.Threading.CancellationToken ct)
        {
            if (client == null) { throw new ArgumentNullException("client"); }

            var solvatixModel = obj as CZAZNT_SOLVATIX_Model;
            if (solvatixModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX"); }
            // All three checks throw before any sector is read, so a wrong type or parent leaves
            // the device untouched.
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            // Replaces _dataGroups for this module before the base class reads it, so one strategy
            // instance can serve several modules in turn.
            _dataGroups = CreateModuleDataGroups(solvatixModel);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }
        /// <summary>
        /// Writes back only the sectors whose bytes differ from the stored basis, or every sector
        /// when the device is connected; true only if each write succeeded.
        /// </summary>
        public override async Task<bool> ConstructConfiguration(IModbusConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, int setNum, System.Threading.CancellationToken ct)
        {
            if (client == null) { throw new ArgumentNullException("client"); }

            var solvatixModel = obj as CZAZNT_SOLVATIX_Model;
            if (solvatixModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX"); }
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            _dataGroups = CreateModuleDataGroups(solvatixModel);
            return await base.ConstructConfiguration(client, obj, observer, setNum, ct);
        }

        /// <summary>
        /// Same layout read from an offline source, with no progress observer and no cancellation
        /// token.
        /// </summary>
        public override List<byte[]> ConstructOfflineConfiguration(IModbusOfflineConfigurationReader client, ConfigurationObject obj)
        {
            if (client == null) { throw new ArgumentNullException("client"); }

            var solvatixModel = obj as CZAZNT_SOLVATIX_Model;
            if (solvatixModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX"); }
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            _dataGroups = CreateModuleDataGroups(solvatixModel);
            return base.ConstructOfflineConfiguration(client, obj);
        }

        /// <summary>
        /// Offline write of each sector from the translated object; a sector that throws is skipped
        /// and makes the result false.
        /// </summary>
        public override bool ConstructOfflineConfiguration(IModbusOfflineConfigurationWriter client, ConfigurationObject obj)
        {
            if (client == null) { throw new ArgumentNullException("client"); }

            var solvatixModel = obj as CZAZNT_SOLVATIX_Model;
            if (solvatixModel == null) { throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX"); }
            if ((obj.Parent as CZAZNT_MLG) == null) { throw new ArgumentException("Given ConfigurationObject's parent is not CZAZ_NT"); }

            _dataGroups = CreateModuleDataGroups(solvatixModel);
            return base.ConstructOfflineConfiguration(client, obj);
        }
        #endregion

        /// <summary>
        /// IO before labels; this order sets the half-page indices that the basis uses for both
        /// reading and writing.
        /// </summary>
        private List<DataGroup> CreateModuleDataGroups(CZAZNT_SOLVATIX_Model solvatixModel)
        {
            // Changing this order or the track count shifts every later half-page index, so stored
            // bases no longer line up with their sectors.
            return new List<DataGroup>(2)
            {
                CreateIoDataGroup(solvatixModel),
                CreateLabelsDataGroup(solvatixModel),
            };
        }

        /// <summary>
        /// Builds one output sector per track; a module with no tracks yields an empty IO group.
        /// </summary>
        private DataGroup CreateIoDataGroup(CZAZNT_SOLVATIX_Model solvatixModel)
        {
            // Track i gets sector parameter i and name OUT, Track i+1; for example, 3 tracks give
            // parameters 0 to 2. Convert.ToUInt16 throws if the address does not fit in 16 bits.
            var ioSectors = Enumerable
                .Range(0, solvatixModel.Tracks.Count)
                .Select(i => new FunctionSector(10000, 4, 4, Convert.ToUInt16(solvatixModel.Address), (ushort)i, 0, $"OUT, Track {i + 1}", false, false, 0));

            return DataGroup.Create("IO", ioSectors);
        }
    }
}
