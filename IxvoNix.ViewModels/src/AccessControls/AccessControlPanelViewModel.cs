/*
 * Builds the view models behind the access-control panel. The factory picks a CZAZNT-specific
 * panel for CZAZNTViewModel targets and a standard panel for every other module. The standard
 * panel logs in either against the selected device's configuration passwords or by a fixed user
 * name, and it lets a logged-in user edit the device's two level passwords. The CZAZNT panel logs
 * in as one of the users configured on the device. Both panels call HidePanel after a successful
 * login, logout or password change. On a rejected login or missing rights they report through
 * Reporter and leave the panel open.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace IxvoNix.ViewModels.AccessControls
{
    /// <summary>
    /// Common base for both panel kinds. HidePanel is set by whoever shows the panel and is always
    /// invoked null-conditionally, so a panel with no callback still works.
    /// </summary>
    public abstract class AccessControlPanelViewModelBase : ViewModelBase
    {
        public Action HidePanel { get; set; }
    }

    public static class AccessControlPanelViewModelFactory
    {
        /// <summary>
        /// Chooses the panel by the runtime type of target. A null target is not a CZAZNTViewModel,
        /// so it falls to the standard panel, whose constructor tolerates null.
        /// </summary>
        public static AccessControlPanelViewModelBase Create(ModuleBaseViewModel target)
        {
            if (target is CZAZNTViewModel cZAZNTViewModel)
            {
                return new CZAZNTAccessControlPanelViewModel(cZAZNTViewModel);
            }
            else
            {
                return new StandardAccessControlPanelViewModel(target);
            }
        }
    }

    public class StandardAccessControlPanelViewModel : AccessControlPanelViewModelBase
    {
        private List<ValueDescription> availableLevels;
        private ValueDescription selectedLevel;
        private SecureString levelPassword;
        private string levelOnePassword;
        private string levelTwoPassword;
        /// <summary>
        /// Null when the target is null, has no ConfObj, or its ConfObj is not an MLGBase. The
        /// constructor and ChangeDevicePasswords check for this.
        /// </summary>
        private readonly MLGBase _currentDevice;

        public List<ValueDescription> AvailableLevels 
        { 
            get => availableLevels; 
            set => SetProperty(ref availableLevels, value); 
        }
        public ValueDescription SelectedLevel 
        { 
            get => selectedLevel; 
            set => SetProperty(ref selectedLevel, value);
        }
        public SecureString LevelPassword 
        { 
            get => levelPassword;
            set => SetProperty(ref levelPassword, value); 
        }
        public string LevelOnePassword
        {
            get => levelOnePassword;
            set => SetProperty(ref levelOnePassword, value);
        }
        public string LevelTwoPassword
        {
            get => levelTwoPassword;
            set => SetProperty(ref levelTwoPassword, value);
        }

        /// <summary>
        /// Computed once in the constructor, so they do not follow logins or logouts made while the
        /// panel stays open.
        /// </summary>
        public bool CanChangeLevelOnePassword { get; }
        public bool CanChangeLevelTwoPassword { get; }

        public RelayCommand ChangeAccessLevelCommand { get; }
        public RelayCommand ChangeDevicePasswordsCommand { get; }
        public RelayCommand LogoutFromAllCommand { get; }

        public StandardAccessControlPanelViewModel(ModuleBaseViewModel currentDevice)
        {
            // The list order fixes the default: SelectedLevel starts at CONFIGURATION_LEVEL_1, the
            // first item. First() cannot throw here because the iterator always yields four items.
            AvailableLevels = GetLevelsAvailableForLogIn().ToList();
            SelectedLevel = AvailableLevels.First();

            ChangeAccessLevelCommand = new RelayCommand(ChangeAccessLevel);
            ChangeDevicePasswordsCommand = new RelayCommand(ChangeDevicePasswords);
            LogoutFromAllCommand = new RelayCommand(LogoutFromAll);
            _currentDevice = currentDevice?.ConfObj as MLGBase;

            // Passwords start as the device's current values, or as empty strings when there is no
            // device or a value is null, so the edit fields never bind to null.
            LevelOnePassword = _currentDevice?.LevelOnePassword ?? string.Empty;
            LevelTwoPassword = _currentDevice?.LevelTwoPassword ?? string.Empty;
            // Level two rights are checked separately, so the view can allow editing the first
            // password on its own.
            CanChangeLevelOnePassword = _currentDevice != null && AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_1, _currentDevice);
            CanChangeLevelTwoPassword = _currentDevice != null && AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_2, _currentDevice);
        }

        /// <summary>
        /// Lazily yields the four selectable levels in display order. The constructor materialises
        /// them with ToList.
        /// </summary>
        private IEnumerable<ValueDescription> GetLevelsAvailableForLogIn()
        {
            yield return EnumHelper.GetValueDescription(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            yield return EnumHelper.GetValueDescription(ACCESS_LEVEL.CONFIGURATION_LEVEL_2);
            yield return EnumHelper.GetValueDescription(ACCESS_LEVEL.ADMIN);
            yield return EnumHelper.GetValueDescription(ACCESS_LEVEL.SERVICE);
        }

        /// <summary>
        /// The logout call takes no device argument. The panel closes afterwards whatever the call
        /// does.
        /// </summary>
        private void LogoutFromAll()
        {
            AccessControl.Instance.LogOut();
            HidePanel?.Invoke();
        }

        /// <summary>
        /// Requires CONFIGURATION_LEVEL_1 rights on the device. With no device nothing happens and
        /// the panel stays open. Without rights an error is reported and nothing is changed.
        /// </summary>
        private void ChangeDevicePasswords()
        {
            if (_currentDevice != null)
            {
                if (!AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_1, _currentDevice))
                {
                    Reporter.StatusError("Brak uprawnień do wykonania tej operacji");
                    return;
                }
                // The level one password is always written once the check passes. The level two
                // password is written only if the user also holds level two rights; otherwise the
                // device keeps its old one.
                _currentDevice.LevelOnePassword = LevelOnePassword;
                if (AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_2, _currentDevice))
                {
                    _currentDevice.LevelTwoPassword = levelTwoPassword;
                }
                // Only the configuration object is edited here. Marking it NOT_IN_SYNC flags that
                // the device no longer matches it.
                _currentDevice.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
                HidePanel?.Invoke();
            }
        }

        private void ChangeAccessLevel()
        {
            // Configuration levels log in with the device and password only. The chosen level is
            // not passed on, so levels one and two take the same path. ADMIN and SERVICE log in by
            // user name.
            var selectedLevel = (ACCESS_LEVEL)SelectedLevel.Value;

            if (selectedLevel == ACCESS_LEVEL.CONFIGURATION_LEVEL_1 || selectedLevel == ACCESS_LEVEL.CONFIGURATION_LEVEL_2)
            {
                if (!AccessControl.Instance.LogIn(_currentDevice, LevelPassword))
                {
                    Reporter.StatusError(UserMessages.InvalidPassowrd);
                    return;
                }
            }
            else
            {
                if (!AccessControl.Instance.LogIn(GetActualUserNameString(selectedLevel), LevelPassword))
                {
                    Reporter.StatusError(UserMessages.InvalidPassowrd);
                    return;
                }
            }
            HidePanel?.Invoke();
        }

        /// <summary>
        /// Maps levels to user names: ADMIN becomes "admin", SERVICE becomes "service", and any
        /// other level becomes an empty string. With the built-in list the default branch is never
        /// reached, because configuration levels take the device path.
        /// </summary>
        private string GetActualUserNameString(ACCESS_LEVEL level)
        {
            switch (level)
            {
                case ACCESS_LEVEL.ADMIN:
                    return "admin";
                case ACCESS_LEVEL.SERVICE:
                    return "service";
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Panel for CZAZNT devices. Login is per configured user rather than per level.
    /// </summary>
    public class CZAZNTAccessControlPanelViewModel : AccessControlPanelViewModelBase
    {
        private CZAZNTUser[] availableUsers;
        private CZAZNTUser selectedUser;
        private SecureString levelPassword;
        private readonly CZAZNTViewModel _currentViewModel;
        private readonly CZAZNT_MLG _currentDevice;

        public CZAZNTUser[] AvailableUsers
        {
            get => availableUsers;
            set => SetProperty(ref availableUsers, value);
        }
        public CZAZNTUser SelectedUser
        {
            get => selectedUser;
            set => SetProperty(ref selectedUser, value);
        }
        public SecureString LevelPassword
        {
            get => levelPassword;
            set => SetProperty(ref levelPassword, value);
        }
        public ValueDescription[] AvailableLevels { get; }

        public RelayCommand ChangeAccessLevelCommand { get; }
        public RelayCommand LogoutFromAllCommand { get; }

        /// <summary>
        /// Accepts the base type so callers need no cast, but throws ArgumentException for anything
        /// that is not a CZAZNTViewModel.
        /// </summary>
        public CZAZNTAccessControlPanelViewModel(ModuleBaseViewModel currentViewModel)
        {
            if (!(currentViewModel is CZAZNTViewModel viewModel))
            {
                throw new ArgumentException("Invalid device type.");
            }

            _currentViewModel = viewModel;
            _currentDevice = viewModel.ConfObj as CZAZNT_MLG;

            // AvailableLevels is filled once and the commands never read it. Login depends only on
            // the selected user and the password.
            AvailableLevels = CollectLevelsAvailableToLogIn();
            AvailableUsers = GetAvailableUsers(_currentDevice.UsersConfig);
            // Defaults to the first listed user, or to null when no user has a Level above zero.
            // In that case ChangeAccessLevel returns without doing anything.
            SelectedUser = AvailableUsers.FirstOrDefault();

            ChangeAccessLevelCommand = new RelayCommand(ChangeAccessLevel);
            LogoutFromAllCommand = new RelayCommand(LogoutFromAll);
        }

        private ValueDescription[] CollectLevelsAvailableToLogIn()
        {
            return new ValueDescription[4]
            {
                EnumHelper.GetValueDescription(ACCESS_LEVEL.OBSERVER),
                EnumHelper.GetValueDescription(ACCESS_LEVEL.CONTROL),
                EnumHelper.GetValueDescription(ACCESS_LEVEL.ADMIN),
                EnumHelper.GetValueDescription(ACCESS_LEVEL.PRODUCENT)
            };
        }

        private CZAZNTUser[] GetAvailableUsers(CZAZNTUser[] usersConfig)
        {
            // Keeps only users whose Level is above zero. For example, users with levels 0, 2 and
            // 3 leave the last two.
            return usersConfig.Where(x => x.Level > 0).ToArray();
        }

        private void ChangeAccessLevel()
        {
            if (SelectedUser == null)
            {
                return;
            }

            // The device, user and password are checked together. On failure the panel stays open
            // and an invalid-password error is reported.
            if (AccessControl.Instance.LogIn(_currentDevice, SelectedUser, LevelPassword))
            {
                HidePanel?.Invoke();
            }
            else
            {
                Reporter.StatusError(UserMessages.InvalidPassowrd);
            }
        }

        /// <summary>
        /// Same as the standard panel: one logout call with no device argument, followed by closing
        /// the panel.
        /// </summary>
        private void LogoutFromAll()
        {
            AccessControl.Instance.LogOut();
            HidePanel?.Invoke();
        }
    }
}
