using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models
{
    /// <summary>
    /// A signalling LED of the device front, numbered from 1; its header is its label.
    /// </summary>
    public class CZAZNTLed : TrackBase
    {
        public CZAZNTLed(ConfigurationObject parent, string name, byte address) : base(parent, name, address)
        {
        }

        [JsonConstructor]
        private CZAZNTLed()
        { }
    }
}
