namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels
{
    /// <summary>
    /// A named slot of a safety module that points at another safety module of the device.
    /// </summary>
    public class SafetyModuleBinding : ObservableModel
    {
        private string header;
        private SafetyModuleShortInfo bindedModule;

        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        /// <summary>
        /// The module this slot points at, or null when it points at none.
        /// </summary>
        public SafetyModuleShortInfo BindedModule
        {
            get => bindedModule;
            set => SetProperty(ref bindedModule, value);
        }

        public SafetyModuleBinding(string header)
        {
            this.header = header;
        }
    }
}
