/*
 * Track subtype with no members of its own; both constructors only chain to Track's.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.ATS3
{
    public class PowerTrack : Track
    {
        public PowerTrack(ConfigurationObject _parent, string _name, byte _address)
            : base(_parent, _name, _address)
        {

        }
        protected PowerTrack()
        {

        }
    }
}
