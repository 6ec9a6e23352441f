using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MPW
{
    /// <summary>
    /// A Power supply track present in MPW module
    /// </summary>
    public class PowerTrack : Track
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="_parent">Configuration object</param>
        /// <param name="_name">Name of track</param>
        /// <param name="_address">Address of track (Starts from 1)</param>
        public PowerTrack(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {

        }

        protected PowerTrack() : base()
        {

        }
    }
}
