/*
 * Wraps one CONFIGURATION_GROUP value as a selectable item. Its header comes from the enum value's
 * description, and IsSelected raises change notifications when it is toggled.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT
{
    public class ConfigurationGroup : ObservableModel
    {
        public string Header { get; }
        public CONFIGURATION_GROUP Type { get; }
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public ConfigurationGroup(CONFIGURATION_GROUP type, bool isSelected)
        {
            Type = type;
            // The header is computed once here, so it does not follow later changes to Type; Type
            // has no setter anyway.
            Header = type.GetEnumDescription();
            IsSelected = isSelected;
        }
    }
}
