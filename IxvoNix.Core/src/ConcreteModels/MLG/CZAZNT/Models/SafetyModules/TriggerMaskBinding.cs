/*
 * Pairs an existing TriggerMask with a fresh Enabled switch, so checking a mask changes only the
 * binding.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class TriggerMaskBinding
    {
        public TriggerMask Mask { get; }

        public PrimitiveTypeBindingHelper<bool> Enabled { get; }

        public TriggerMaskBinding(TriggerMask mask)
        {
            Mask = mask;
            Enabled = new PrimitiveTypeBindingHelper<bool>();
        }
    }
}
