/*
 * Track for MGA models; both constructors only forward to TrackBase, the private one for JSON
 * deserialization.
 */
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MGA
{
    public class Track : TrackBase
    {
        [JsonConstructor] private Track() : base() { }
        public Track(ConfigurationObject _parent, string _name, byte _address) : base(_parent, _name, _address) { }
    }
}
