/*
 * Reuses MLGBase for a variant whose base strategies are replaced with the logical-tree, Modbus
 * time-sync and Modbus info strategies. Translate keeps the raw blocks in Basis instead of
 * decoding them.
 */
using IxvoNix.Core.ConnectionPorts.Standard;
using System.Collections.Generic;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.Time;
using Common.Library;
using IxvoNix.Core.Data.ModbusDataObjects;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG
{
    /// <summary>
    /// Base class for <see cref="ZLG_Model"/> &amp; <see cref="Concrete_Model.MLG_Model"/> - common behaviors.
    /// </summary>
    /// <seealso cref="MLGBase" />
    public class ZLGBase : MLGBase
    {
        private DataGroup dateAndTime;

        /// <summary>
        /// Not serialized to JSON.
        /// </summary>
        [JsonIgnore]
        public DataGroup DateAndTime
        {
            get
            {
                return dateAndTime;
            }

            set
            {
                SetProperty(ref dateAndTime, value);
            }
        }

        [JsonConstructor]
        protected ZLGBase() { }

        public ZLGBase(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
            // Runs after the MLGBase constructor, so this port collection and the three strategies
            // below replace the ones it set.
            CommPorts = new SafeObservableCollection<CommPort>();
            TreeFetcherStrategy = new CZAZNTLogicalTreeFetcherStrategy();
            TimeStrategy = new ModbusTimeSyncStrategy();
            InfoStrategy = new ModbusMlgInfoStrategy();
        }

        /// <summary>
        /// Stores the blocks as they are and does not call base.Translate, unlike MLGBase.
        /// </summary>
        public override void Translate(List<byte[]> rawData)
        {
            Basis = rawData;
        }
    }
}
