/*
 * TrackBase subtype adding nothing; Newtonsoft.Json deserializes through the protected
 * parameterless constructor.
 */
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.ATS3
{
    public class Track : TrackBase
    {
        public Track(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {
                
        }
        [JsonConstructor]
        protected Track()
        {

        }
    }
}
