using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MPW
{
    /// <summary>
    /// A measurement track present in MPW module
    /// </summary>    
    public class MeasurementTrack : Track
    {        
        /// <summary>
        /// Gets or sets a value indicating whether track can be configured
        /// </summary>
        /// <value>
        ///   <c>true</c> if this track can be configured; otherwise, <c>false</c>.
        /// </value>
        public bool IsConfigurable
        {
            // The setter goes through SetProperty, so bound views are notified of changes.
            get { return isConfigurable; }
            set { SetProperty(ref isConfigurable, value); }
        }

        /// <summary>
        /// Defaults to configurable. MPW_Model.Initialize switches it off only for the last track.
        /// </summary>
        private bool isConfigurable = true;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="_parent">Configuration object</param>
        /// <param name="_name">Name of track</param>
        /// <param name="_address">Address of track (Starts from 1)</param>
        public MeasurementTrack(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {

        }

        /// <summary>
        /// Parameterless constructor for deserialization, which chains to the protected Track
        /// constructor.
        /// </summary>
        protected MeasurementTrack() : base() { }
    }
}
