using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data.ModbusDataObjects;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MRE
{
    /// <summary>
    /// Concrete model of the MRE module
    /// </summary>
    public class MRE_Model : ZBase
    {
        /// <summary>
        /// Receiving data
        /// </summary>
        public DataGroup REG { get; set; }

        /// <summary>
        /// Type of the logger
        /// </summary>
        public LOGGER_TYPE LoggerType { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="_header">Header of model</param>
        /// <param name="_ID">ID of model</param>
        /// <param name="_parent">Parent of model</param>
        public MRE_Model(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
            // Starts with an empty page list. Pages are supplied later.
            this.Configuration = new List<DataGroup>();
        }

        [JsonConstructor]
        protected MRE_Model() : base()
        {
            Configuration = new List<DataGroup>() { REG };
        }

        public override void Translate(List<byte[]> rawData)
        {
            // All decoding is left to the base class. This model adds nothing of its own.
            base.Translate(rawData);
        }

        public override List<byte[]> Translate()
        {
            return null;
        }
    }
}
