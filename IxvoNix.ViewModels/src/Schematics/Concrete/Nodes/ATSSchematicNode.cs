using System.Collections.Generic;
using IxvoNix.Core;
using IxvoNix.ViewModels.Schematics.Enums;
using IxvoNix.ViewModels.Schematics.Interfaces;

namespace IxvoNix.ViewModels.Schematics.Concrete.Nodes
{
    /// <summary>
    /// A node of a device schematic (a transformer, breaker or coupler) named at construction,
    /// whose state and open flag are set from the device's buffers; every change is notified to
    /// the bound node view.
    /// </summary>
    public class ATSSchematicNode : ObservableModel, ISchematicNode
    {
        private NODE_STATE state;
        private NODE_TYPE type;
        private bool isOpen;
        private string label;

        public ATSSchematicNode(string label)
        {
            Label = label;
            AdditionalStates = new List<PrimitiveTypeBindingHelper<bool>>();
        }

        public NODE_STATE State
        {
            get => state;
            set => SetProperty(ref state, value);
        }

        public NODE_TYPE Type
        {
            get => type;
            set => SetProperty(ref type, value);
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

        public IList<PrimitiveTypeBindingHelper<bool>> AdditionalStates { get; }
    }
}
