/*
 * Adds no state or behaviour to TrackBase beyond constructors: one forwards parent, name and
 * address to the base, and a protected parameterless one lets Newtonsoft.Json create instances.
 */
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using Newtonsoft.Json;
using System;
using IxvoNix.Core.ConcreteModels.MWE;

namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public class Track : TrackBase
    {
        #region Constructors
        public Track(ConfigurationObject _parent, String _name, byte _address) : base(_parent, _name, _address)
        {
        }

        public Track(MWE_Model mWE_Model, string v, byte i)
        {
        }

        [JsonConstructor]
        protected Track() : base()
        {
        }
        #endregion
    }
}
