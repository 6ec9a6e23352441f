/*
 * Wraps a TapRangeConfiguration for display and adds an IsScanInProgress flag that lives only in
 * this wrapper, not in the configuration.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAI_B;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI_B
{
    public class TapRangeConfigurationViewModel : ObservableModel
    {
        /// <summary>
        /// Set once by the constructor and never replaced; a null argument is not rejected.
        /// </summary>
        public TapRangeConfiguration Configuration { get; }

        private bool isScanInProgress;

        public bool IsScanInProgress
        {
            get => isScanInProgress;
            set => SetProperty(ref isScanInProgress, value);
        }

        public TapRangeConfigurationViewModel(TapRangeConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}
