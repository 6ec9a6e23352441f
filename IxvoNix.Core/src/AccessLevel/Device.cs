/*
 * Bundles a configuration object with the access level granted for it and, optionally, the
 * password that was used. All three are get-only and set once in a constructor.
 */
using System.Security;

namespace IxvoNix.Core.AccessLevel
{
    /// <summary>
    /// Client's device representation for communication
    /// </summary>
    public class Device
    {
        public ConfigurationObject ConfObj { get; }
        public SecureString Password { get; }
        public ACCESS_LEVEL AccessLevel { get; }

        /// <summary>
        /// Leaves Password null; only the three-argument constructor below sets it.
        /// </summary>
        public Device(ConfigurationObject confObj, ACCESS_LEVEL level)
        {
            this.ConfObj = confObj;
            this.AccessLevel = level;
        }

        public Device(ConfigurationObject confObj, ACCESS_LEVEL level, SecureString password) 
            : this(confObj, level)
        {
            this.Password = password;
        }
    }
}
