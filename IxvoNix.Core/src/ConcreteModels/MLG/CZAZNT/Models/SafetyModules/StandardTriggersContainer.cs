/*
 * Holds the standard trigger masks, with editable headers, unlike the base default.
 */
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public class StandardTriggersContainer : TriggersContainer, IBatchCheckable
    {
        const int NUMBER_OF_MASKS = 64;

        private TriggerMaskBinding[] masks;
        public TriggerMaskBinding[] Masks
        {
            get => masks;
            set => SetProperty(ref masks, value);
        }
        
        public StandardTriggersContainer(string header) : base(header)
        {
            // The default list has 64 masks named "Sygnał 0" to "Sygnał 63", all with Index 0.
            Masks = Enumerable.Range(0, NUMBER_OF_MASKS)
                .Select(x => new TriggerMaskBinding(new TriggerMask($"Sygnał {x}"))).ToArray();

            NonEditableHeaders = false;
        }

        /// <summary>
        /// This constructor first runs the one above, so NonEditableHeaders ends false. It then
        /// replaces the 64 defaults with one mask per status, using its Description and Index.
        /// </summary>
        public StandardTriggersContainer(string header, AutomationStatus[] automationStatuses) : this(header)
        {
            Masks = automationStatuses.Select(x => new TriggerMaskBinding(new TriggerMask(x.Description, x.Index))).ToArray();
        }

        /// <summary>
        /// Every mask's Enabled switch is set to state in one pass.
        /// </summary>
        public void ToggleCheck(bool state, int index = 0)
        {
            System.Array.ForEach(Masks, item => item.Enabled.Prop = state);
        }
    }
}
