namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels
{
    /// <summary>
    /// A named slot that points at a safety module by its number and level, as two raw bytes.
    /// </summary>
    public class ModuleBinding : ObservableModel
    {
        private string header;
        private byte safetyModule;
        private byte safetyLevel;

        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        public byte SafetyModule
        {
            get => safetyModule;
            set => SetProperty(ref safetyModule, value);
        }

        public byte SafetyLevel
        {
            get => safetyLevel;
            set => SetProperty(ref safetyLevel, value);
        }

        public ModuleBinding(string header)
        {
            this.header = header;
        }
    }
}
