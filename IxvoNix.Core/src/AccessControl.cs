/*
 * Keeps the application's single current user and the devices it has logged into, and answers
 * permission checks against both. The private constructor runs once through the static Instance.
 * It hooks up the change reporter, sets the order of the device login strategies and switches to
 * the bank's default user, so _currentUser is set before any static query reads it. User logins go
 * through the UserBank; device logins go through a strategy that turns a password into an
 * ACCESS_LEVEL kept per configuration object. LogOut undoes both. AccessService separately turns
 * an MLG object's two stored level passwords into 4-byte arrays.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security;
using System.Text.RegularExpressions;
using Common.Library;
using IxvoNix.Core.AccessLevel;
using IxvoNix.Core.AccessLevel.Interfaces;
using IxvoNix.Core.AccessLevel.Strategies;
using IxvoNix.Core.ConcreteModels.MLG;
using System.Collections.Generic;

namespace IxvoNix.Core
{
    public class AccessControl
    {
        private const string SERVICE_USERNAME = "service";
        private const string NETWORK_REGEX = "(?i)elvevan";

        public static AccessControl Instance { get; }

        /// <summary>
        /// Runs once, before the type is first used; Check and both GetCurrentAccessLevel methods
        /// depend on the instance and the current user built here.
        /// </summary>
        static AccessControl()
        {
            Instance = new AccessControl();
        }

        private User _currentUser;
        private List<Device> _currentDevices;
        private readonly UserBank _userBank;
        /// <summary>
        /// The three-argument LogIn searches these in array order, so the CZAZNT strategy takes
        /// precedence over the standard one whenever both apply.
        /// </summary>
        private readonly IDeviceLoginStrategy[] _strategies;

        public event EventHandler<ACCESS_LEVEL> AccessLevelChanged;

        private AccessControl()
        {
            // Subscribing here keeps the event non-null, which ChangeUser relies on because it
            // calls Invoke without a null check. It must come before SetDefaultUser, whose
            // ChangeUser call raises the event.
            AccessLevelChanged += UserChangedReport;
            _userBank = new UserBank();
            _currentDevices = new List<Device>();
            _strategies = new IDeviceLoginStrategy[]
            {
                CZAZNTDeviceLoginStrategy.Instance,
                StandardDeviceLoginStrategy.Instance
            };
            SetDefaultUser();
        }

        private void ChangeUser( User nextUser )
        {
            // The field is set before the event fires because UserChangedReport builds its
            // messages from _currentUser, not from its event argument.
            _currentUser = nextUser;
            AccessLevelChanged.Invoke(this, nextUser.AccessLevel);
        }


        private void SetDefaultUser()
        {
            Regex regex = new Regex(NETWORK_REGEX);
            string globalDomainName = IPGlobalProperties.GetIPGlobalProperties()?.DomainName;
            // A null domain name skips the regex test; the match ignores case because of the (?i)
            // option in the pattern.
            if ( globalDomainName != null && regex.IsMatch(globalDomainName) )
            {
                ChangeUser(_userBank.GetDefault());
            }
            else
            {
                ChangeUser(_userBank.GetDefault());
            }
        }

        private void UserChangedReport( object sender, ACCESS_LEVEL e )
        {
            Reporter.Status(APPLICATION_STATUS.NORMAL, $"Zmieniono poziom uprawnień na: {EnumHelper.Description(_currentUser.AccessLevel)}");
            Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Access level change, logged as: {_currentUser.Name}:{_currentUser.AccessLevel.ToString()}", null);
        }
        
        private void AddToCurrentDevices(Device device)
        {
            // Keeps only entries for other configuration objects, compared with !=, and builds a
            // new list with the new device through With, so a repeated login replaces the object's
            // earlier entry instead of duplicating it.
            _currentDevices = _currentDevices.Where(x => x.ConfObj != device.ConfObj).With(device).ToList();
            device.ConfObj.ChangeAccessLevel(device.AccessLevel);
            // The messages read the level back from ConfObj after ChangeAccessLevel, so they show
            // the level the object now reports.
            Reporter.Status(APPLICATION_STATUS.NORMAL, $"Zalogowano do urządzenia {device.ConfObj.Name} Aktualny poziom uprawnień: {EnumHelper.Description(device.ConfObj.AccessLevel)}");
            Reporter.Log(LOG_ENTRY_TYPE.INFO, $"Access level change, logged in to device {device.ConfObj.Name} with access level {device.ConfObj.AccessLevel.ToString()}", null);
        }

        public bool LogIn( string login, SecureString password )
        {
            // An unknown login returns false without changing the current user or raising
            // AccessLevelChanged.
            var user = _userBank.Get(login);
            if ( user == null )
            {
                return false;
            }

            // A user stored with a null password is accepted whatever password is given, null
            // included.
            if ( user.Password == null )
            {
                ChangeUser(user);
                return true;
            }

            // Only a match switches the user; a mismatch leaves the previous user active.
            if ( SecureStringUtils.Compare(user.Password, password) )
            {
                ChangeUser(user);
                return true;
            }

            return false;
        }


        public bool LogIn( ConfigurationObject confObj, SecureString password )
        {
            // Anything that is not an MLGBase, null included, throws ArgumentException here.
            if ( !(confObj is MLGBase) )
            {
                throw new ArgumentException("Specified confguration object is not MLG");
            }

            if ( password == null )
            {
                throw new ArgumentException("Specified password is null");
            }

            // Skips the strategy search and uses the standard strategy with no target user.
            return TryLogInUsingStrategy(StandardDeviceLoginStrategy.Instance, null, confObj, password);
        }
        
        public bool LogIn( ConfigurationObject confObj, IDeviceUser targetUser, SecureString password )
        {
            if ( !(confObj is MLGBase) )
            {
                throw new ArgumentException("Specified confguration object is not MLG");
            }

            if ( password == null )
            {
                throw new ArgumentException("Specified password is null");
            }

            // The first strategy whose Applies returns true decides the outcome, and later ones
            // are not tried even when it fails. False comes back when none applies.
            foreach (var strategy in _strategies)
            {
                if ( strategy.Applies(confObj) )
                {
                    return TryLogInUsingStrategy(strategy, targetUser, confObj, password);
                }
            }

            return false;
        }

        public void LogOut()
        {
            // Each tracked device drops to OBSERVER before the list is cleared, so no
            // configuration object keeps a raised level after logout.
            foreach ( var device in _currentDevices )
            {
                device.ConfObj.ChangeAccessLevel(ACCESS_LEVEL.OBSERVER);
            }

            _currentDevices.Clear();
            // Switching to the default user raises AccessLevelChanged, so a logout is reported
            // like any other user change.
            ChangeUser(_userBank.GetDefault());
        }
        
        private bool TryLogInUsingStrategy( IDeviceLoginStrategy strategy, IDeviceUser targetUser, ConfigurationObject confObj, SecureString password )
        {
            // OBSERVER doubles as the failure result: the device is not recorded and false is
            // returned.
            ACCESS_LEVEL accessLevel = strategy.Use(confObj, password, targetUser);
            if ( accessLevel == ACCESS_LEVEL.OBSERVER )
            {
                return false;
            }
            
            AddToCurrentDevices(new Device(confObj, accessLevel));
            confObj.ChangeAccessLevel(accessLevel);
            return true;
        }
        
        /// <summary>
        /// Passes when either the user's level or the object's own AccessLevel reaches the target,
        /// comparing the enum's underlying values. For example, an OBSERVER user logged into a
        /// device at a higher level passes for that object but not when obj is null.
        /// </summary>
        public static bool Check( ACCESS_LEVEL targetLevel, ConfigurationObject obj = null )
        {
            if ( Instance._currentUser.AccessLevel >= targetLevel )
            {
                return true;
            }

            if ( obj != null && obj.AccessLevel >= targetLevel )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always has a value here; the nullable return type matches the per-device overload.
        /// </summary>
        public static ACCESS_LEVEL? GetCurrentAccessLevel()
        {
            return Instance._currentUser.AccessLevel;
        }

        public static ACCESS_LEVEL? GetCurrentAccessLevel( ConfigurationObject confObj )
        {
            // Null when confObj is not among the logged-in devices, which are matched with ==
            // against each entry's ConfObj.
            return Instance._currentDevices.Find(x => confObj == x.ConfObj)?.AccessLevel;
        }
    }

    public class AccessService
    {

        /// <summary>
        /// Returns two 4-byte slots, index 0 for level one and index 1 for level two. A slot takes
        /// the object's password only when the object is an MLGBase with a connection and that
        /// password matches the pattern; otherwise the fresh array stays.
        /// </summary>
        public static List<byte[]> GetPasswords(ConfigurationObject confObj)
        {
            var password = new List<byte[]>()
            {
                new byte[4],
                new byte[4],
            };
            
            if ( confObj is MLGBase m && m.Connection != null)
            {
                // Accepts exactly four characters, each printable ASCII (0x20 to 0x7E), a newline
                // or a Unicode currency sign. Encoding.ASCII writes a non-ASCII currency sign as
                // '?', so each character still gives one byte.
                var regEx = new Regex("^[\\x20-\\x7E\\n\\p{Sc}]{4}$");
                if ( regEx.IsMatch(m.LevelOnePassword ))
                { 
                    password[0] = System.Text.Encoding.ASCII.GetBytes(m.LevelOnePassword);
                }
                
                if ( regEx.IsMatch(m.LevelTwoPassword ))
                { 
                    password[1] = System.Text.Encoding.ASCII.GetBytes(m.LevelTwoPassword);
                }
            }
            
            return password;
        }
    }
}
