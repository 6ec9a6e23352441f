/*
 * Bindable schematic node with a label, a device type, a read-only state and an open flag, plus
 * extra boolean states held in binding helpers.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Schematics.Enums;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxvoNix.ViewModels.Schematics.Interfaces
{
    public interface ISchematicNode : INotifyPropertyChanged
    {
        bool IsOpen { get; }
        string Label { get; set; }
        NODE_STATE State { get; }
        NODE_TYPE Type { get; set; }
        IList<PrimitiveTypeBindingHelper<bool>> AdditionalStates { get; }
    }
}
