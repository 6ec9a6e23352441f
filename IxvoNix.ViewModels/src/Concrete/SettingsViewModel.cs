/*
 * Exposes three boolean settings as bindable properties that read and write the shared
 * IxvoNix.Core.Settings.Properties object. Each setter stores the value and then starts SaveAsync
 * on the thread pool without awaiting it, so the setter returns before the save finishes.
 */
using IxvoNix.Connect;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Concrete;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete
{
    public class SettingsViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// The setters write straight to the settings object and do not call SetProperty, so no
        /// PropertyChanged is raised here.
        /// </summary>
        public bool AutoFetchEnabledSetting
        {
            get => IxvoNix.Core.Settings.Properties.AutoFetchEnabled;
            set
            {
                IxvoNix.Core.Settings.Properties.AutoFetchEnabled = value;
                // Because the save task is neither awaited nor kept, an exception from SaveAsync
                // is not observed by this setter.
                Task.Run(IxvoNix.Core.Settings.SaveAsync);
            }
        }
        public bool ShowFullViewSetting
        {
            get => IxvoNix.Core.Settings.Properties.ShowFullView;
            set
            {
                IxvoNix.Core.Settings.Properties.ShowFullView = value;
                Task.Run(IxvoNix.Core.Settings.SaveAsync);
            }
        }
        public bool UseTALMERENServer
        {
            get => IxvoNix.Core.Settings.Properties.UseTALMERENServer;
            set
            {
                IxvoNix.Core.Settings.Properties.UseTALMERENServer = value;
                Task.Run(IxvoNix.Core.Settings.SaveAsync);
            }
        }
        #endregion
    }
}
