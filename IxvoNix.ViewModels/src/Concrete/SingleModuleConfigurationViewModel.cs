/*
 * Holds two ModuleBaseViewModel slots, Device and Module, each of which raises change notification
 * through SetProperty when assigned.
 */
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete
{
    public class SingleModuleConfigurationViewModel : ViewModelBase
    {
        #region Properties
        private ModuleBaseViewModel device;
        private ModuleBaseViewModel module;
        public ModuleBaseViewModel Device
        {
            get { return device; }
            set
            {
                SetProperty(ref device, value);
            }
        }

        public ModuleBaseViewModel Module
        {
            get { return module; }
            set
            {
                SetProperty(ref module, value);
            }
        }
        #endregion
        /// <summary>
        /// Module starts as a DefaultViewModel, while Device stays null until a caller sets it.
        /// </summary>
        public SingleModuleConfigurationViewModel()
        {
            Module = new DefaultViewModel();
        }
    }
}
