using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks
{
    /// <summary>
    /// A switching output (close or trip coil) driven either by an impulse of the minimum
    /// excitement time or, under level control, for as long as the command lasts.
    /// </summary>
    public class LevelImpulseSOLVATIXTrack : SOLVATIXTrack
    {
        private bool useLevelControl;

        public bool UseLevelControl
        {
            get => useLevelControl;
            set => SetProperty(ref useLevelControl, value);
        }

        public LevelImpulseSOLVATIXTrack(ConfigurationObject parent, string name, string shortName, byte address) : base(parent, name, shortName, address)
        {
        }

        [JsonConstructor]
        protected LevelImpulseSOLVATIXTrack()
        { }
    }
}
