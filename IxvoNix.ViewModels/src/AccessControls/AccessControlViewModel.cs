/*
 * Tracks the effective access level shown in the UI and whether writing is allowed. It combines
 * the logged-in user's level with the access level of the currently selected device. The two
 * public handlers take user-change and device-change notifications and each one recomputes the
 * level. The view model also listens to the selected device's PropertyChanged, so a level change
 * on the device side is picked up too.
 */
using IxvoNix.Core;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Base;
using System.ComponentModel;

namespace IxvoNix.ViewModels.AccessControls
{
    public class AccessControlViewModel : ViewModelBase
    {
        private ACCESS_LEVEL currentAccessLevel;
        private bool canWrite;

        public ACCESS_LEVEL CurrentAccessLevel 
        { 
            get => currentAccessLevel;
            set => SetProperty(ref currentAccessLevel, value);
        }
        public bool CanWrite 
        { 
            get => canWrite;
            set => SetProperty(ref canWrite, value);
        }

        private ConfigurationObject _currentDevice;
        /// <summary>
        /// Last level reported for the user. It is kept so that a device change can recompute
        /// without asking AccessControl again.
        /// </summary>
        private ACCESS_LEVEL _userBasedAccessControl;

        public AccessControlViewModel()
        {
            // The constructor sets the user level directly instead of calling
            // DetermineCurrentAccessLevel. Until the first event arrives, even a
            // configuration-level user shows that level with no device selected.
            _userBasedAccessControl = AccessControl.GetCurrentAccessLevel() ?? ACCESS_LEVEL.OBSERVER;
            CurrentAccessLevel = _userBasedAccessControl;

            // Writing is allowed at any level above OBSERVER, by enum order.
            CanWrite = CurrentAccessLevel > ACCESS_LEVEL.OBSERVER;
        }

        public void AccessControlViewModel_HandleOnUserChanged(object sender, ACCESS_LEVEL e)
        {
            _userBasedAccessControl = e;
            DetermineCurrentAccessLevel();
        }

        public void AccessControlViewModel_HandleCurrentDeviceChanged(object sender, ModuleBaseViewModel deviceViewModel)
        {
            // Unsubscribes from the previous device before switching, so its events stop reaching
            // this view model. A null view model or a null ConfObj leaves no device selected.
            if (_currentDevice != null)
            {
                _currentDevice.PropertyChanged -= AccessControlViewModel_HandlerCurrentDeviceAccessLevelChanged;
            }

            _currentDevice = deviceViewModel?.ConfObj;

            if (_currentDevice != null)
            {
                _currentDevice.PropertyChanged += AccessControlViewModel_HandlerCurrentDeviceAccessLevelChanged;
            }
            DetermineCurrentAccessLevel();
        }

        private void DetermineCurrentAccessLevel()
        {
            // If user has admin or higher privileges, get them - global for all devices
            if (_userBasedAccessControl > ACCESS_LEVEL.CONFIGURATION_LEVEL_2)
            {
                CurrentAccessLevel = _userBasedAccessControl;
            }
            // otherwise, get access level of current device
            else if (_currentDevice != null)
            {
                CurrentAccessLevel = _currentDevice.AccessLevel;
            }
            // NONE if no device selected
            else
            {
                CurrentAccessLevel = ACCESS_LEVEL.OBSERVER;
            }

            // CanWrite is recomputed on every path, so it always matches CurrentAccessLevel.
            CanWrite = CurrentAccessLevel > ACCESS_LEVEL.OBSERVER;
        }
        private void AccessControlViewModel_HandlerCurrentDeviceAccessLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is compared as well as the property name, so events from a device that is
            // no longer current are ignored.
            if(e.PropertyName == nameof(ConfigurationObject.AccessLevel) && sender == _currentDevice)
            {
                DetermineCurrentAccessLevel();
            }
        }
    }
}
