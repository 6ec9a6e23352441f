/*
 * Wraps each user-defined TriggerMask in a TriggerMaskBinding with its own Enabled switch.
 * ToggleCheck sets every binding's switch to the same state.
 */
using System;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class SignalsTriggerContainer : TriggersContainer, IBatchCheckable
    {
        private TriggerMaskBinding[] masks;
        public TriggerMaskBinding[] Masks
        {
            get => masks;
            set => SetProperty(ref masks, value);
        }

        public SignalsTriggerContainer(string header, TriggerMask[] userDefinedSignals) : base(header)
        {
            // A null array makes Select throw ArgumentNullException.
            Masks = userDefinedSignals.Select(x => new TriggerMaskBinding(x)).ToArray();
        }

        public void ToggleCheck(bool state, int index = 0)
        {
            Array.ForEach(Masks, item => item.Enabled.Prop = state);
        }
    }
}
