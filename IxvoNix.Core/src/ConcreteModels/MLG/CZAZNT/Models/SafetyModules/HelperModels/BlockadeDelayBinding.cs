namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels
{
    /// <summary>
    /// One operation step of a protection: its delay and whether it is blocked.
    /// </summary>
    public class BlockadeDelayBinding : ObservableModel
    {
        private float delay;
        private bool blockade;

        public float Delay
        {
            get => delay;
            set => SetProperty(ref delay, value);
        }

        public bool Blockade
        {
            get => blockade;
            set => SetProperty(ref blockade, value);
        }
    }
}
