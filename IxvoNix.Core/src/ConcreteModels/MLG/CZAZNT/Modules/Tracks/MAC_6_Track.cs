using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks
{
    /// <summary>
    /// An analog current input (4-20 mA) of a MAC-20MA module.
    /// </summary>
    public class MAC_6_Track : TrackBase
    {
        public MAC_6_Track(ConfigurationObject parent, string name, byte address) : base(parent, name, address)
        {
        }

        [JsonConstructor]
        private MAC_6_Track()
        { }
    }
}
