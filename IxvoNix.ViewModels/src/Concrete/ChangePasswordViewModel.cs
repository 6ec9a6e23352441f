/*
 * Lets the user replace one of the two passwords stored in a device configuration.
 * PasswordChangeCommand runs PasswordChangeExecute, which takes the configuration object of
 * SelectedConfig, checks the new password, and matches the old password against the level-one
 * password and then the level-two password. Each match also needs AccessControl.Check to pass for
 * that level. On success the matching password is overwritten, the outcome goes to State and
 * StateString through Status, and CloseAction is called. SelectedConfig must be set before the
 * command runs, and CloseAction must be set before any change succeeds.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Security;

namespace IxvoNix.ViewModels.Concrete
{
    public class ChangePasswordViewModel : ViewModelBase
    {
        ConfigurationExplorerViewModel configurationExplorerViewModel;

        #region public properties

        public ConfigurationExplorerViewModel ConfigurationExplorerViewModel
        {
            get { return configurationExplorerViewModel; }
            set { SetProperty(ref configurationExplorerViewModel, value); }
        }

        public SecureString OldPassword
        {
            get { return oldPassword; }
            set { SetProperty(ref oldPassword, value); }
        }

        public SecureString NewPassword
        {
            get { return newPassword; }
            set { SetProperty(ref newPassword, value); }
        }

        private SecureString oldPassword;
        private SecureString newPassword;

        public ModuleBaseViewModel SelectedConfig
        {
            get { return selectedConfig; }
            set { SetProperty(ref selectedConfig, value); }
        }

        private ModuleBaseViewModel selectedConfig;

        public bool State
        {
            get { return state; }
            set { SetProperty(ref state, value); }
        }

        public string StateString
        {
            get { return stateString; }
            set { SetProperty(ref stateString, value); }
        }

        public RelayCommand PasswordChangeCommand { get; set; }
        public Action CloseAction { get; set; }

        /// <summary>
        /// State starts true and StateString holds an initial prompt, so the bound view shows a
        /// neutral message before any attempt is made.
        /// </summary>
        private bool state = true;
        private string stateString = "Zmień hasło urządzenia";
        #endregion

        #region constructors
        public ChangePasswordViewModel(ConfigurationExplorerViewModel _configurationExplorerViewModel)
        {
            // The command always runs PasswordChangeExecute, and no second delegate is passed to
            // RelayCommand.
            PasswordChangeCommand = new RelayCommand(PasswordChangeExecute, null);
            this.ConfigurationExplorerViewModel = _configurationExplorerViewModel;
        }

        #endregion

        #region public methods

        private void PasswordChangeExecute()
        {
            // Only an MLGBase carries the two level passwords; any other ConfObj type makes the
            // command do nothing and leaves the status message unchanged.
            var confObj = selectedConfig.ConfObj as MLGBase;
            if (confObj != null)
            {
                // With no new password entered, the method also exits without setting any status.
                if (newPassword == null)
                    return;
                // The limit counts the SecureString's characters: "12345" (5) is rejected, while
                // "1234" or an empty password passes.
                if(newPassword.Length > 4)
                {
                    Status("Podane hasło jest zbyt długie", false);
                    return;
                }
                // Level one is tried first, so if the old password equals both stored passwords,
                // only LevelOnePassword is replaced. The access check runs only after the text
                // matches, because && short-circuits.
                if (string.Compare(oldPassword.ToUnsafeString(), confObj.LevelOnePassword) == 0 && AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_1, confObj))
                {
                    confObj.LevelOnePassword = newPassword.ToUnsafeString();
                    Status("Zmieniono hasło do urządzenia: " + confObj.Name, true);
                    CloseAction();
                }
                else if (string.Compare(oldPassword.ToUnsafeString(), confObj.LevelTwoPassword) == 0 && AccessControl.Check(ACCESS_LEVEL.CONFIGURATION_LEVEL_2, confObj))
                {
                    confObj.LevelTwoPassword = newPassword.ToUnsafeString();
                    Status("Zmieniono hasło do urządzenia: " + confObj.Name, true);
                    CloseAction();
                }
                else
                {
                    // Reached both when the old password matches neither level and when it matches
                    // but that level's access check fails, so the message does not tell the two
                    // apart.
                    Status("Nie znaleziono podanego hasła w urządzeniu", false);
                }
            }
        }

        /// <summary>
        /// The parameter state hides the field of the same name; the State property setter is what
        /// updates the field and notifies the view.
        /// </summary>
        private void Status(string message, bool state)
        {
            State = state;
            StateString = message;
        }
        #endregion
    }
}
