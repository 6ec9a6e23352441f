using System.Collections.Generic;
using IxvoNix.Core;
using IxvoNix.ViewModels.Schematics.Enums;
using IxvoNix.ViewModels.Schematics.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT
{
    /// <summary>
    /// One switching device of a CZAZ-NT field (isolator, earthing switch or breaker) as drawn on the
    /// schematic; its state and position are set from the coupler states in the device buffers.
    /// </summary>
    public class CZAZNTSwitchNode : ObservableModel, ISchematicNode
    {
        private NODE_STATE state;
        private bool isOpen;
        private string label;
        private NODE_TYPE type;

        public NODE_STATE State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        public bool IsOpen
        {
            get => isOpen;
            set => SetProperty(ref isOpen, value);
        }

        public string Label
        {
            get => label;
            set => SetProperty(ref label, value);
        }

        public NODE_TYPE Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        public IList<PrimitiveTypeBindingHelper<bool>> AdditionalStates { get; } = new List<PrimitiveTypeBindingHelper<bool>>();

        public CZAZNTSwitchNode(string label, NODE_TYPE type)
        {
            Label = label;
            Type = type;
            State = NODE_STATE.NONE;
            IsOpen = true;
        }
    }
}
