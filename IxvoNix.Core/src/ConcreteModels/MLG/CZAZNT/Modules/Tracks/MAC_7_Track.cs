using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks
{
    /// <summary>
    /// A resistance temperature (RTD) input of a MAC-RTD module.
    /// </summary>
    public class MAC_7_Track : TrackBase
    {
        public MAC_7_Track(ConfigurationObject parent, string name, byte address) : base(parent, name, address)
        {
        }

        [JsonConstructor]
        private MAC_7_Track()
        { }
    }
}
