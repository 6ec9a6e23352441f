/*
 * Base for trigger containers. Header is fixed at construction, and Enabled and NonEditableHeaders
 * assign through SetProperty. Headers start as non-editable, and subclasses may set this to false.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    public abstract class TriggersContainer : ObservableModel
    {
        public string Header { get; }

        private bool enabled;
        public bool Enabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        private bool nonEditableHeaders;
        public bool NonEditableHeaders
        {
            get => nonEditableHeaders;
            set => SetProperty(ref nonEditableHeaders, value);
        }

        public TriggersContainer(string header)
        {
            Header = header;
            NonEditableHeaders = true;
        }
    }
}
