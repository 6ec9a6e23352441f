/*
 * Logs in to any MLGBase device by matching the password against the device's two stored
 * passwords. A match with the second password grants CONFIGURATION_LEVEL_2 and a match with the
 * first grants CONFIGURATION_LEVEL_1. When neither matches, Use returns OBSERVER, and it throws
 * ArgumentException for objects that are not MLGBase.
 */
using System;
using System.Security;
using Common.Library;
using IxvoNix.Core.AccessLevel.Interfaces;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.AccessLevel.Strategies
{
    public class StandardDeviceLoginStrategy : IDeviceLoginStrategy
    {
        public StandardDeviceLoginStrategy()
        {

        }

        public static IDeviceLoginStrategy Instance { get; } = new StandardDeviceLoginStrategy();

        public bool Applies(ConfigurationObject obj)
            => obj is MLGBase;

        public ACCESS_LEVEL Use(ConfigurationObject obj, SecureString password, IDeviceUser user)
        {
            if (!(obj is MLGBase mlg))
                throw new ArgumentException("Specified ConfigurationObject is not a device.");

            SecureString pwd1 = mlg.LevelOnePassword.ToSecureString();

            // Level two is tested first, so if both stored passwords equal the given one,
            // CONFIGURATION_LEVEL_2 is returned.
            if (mlg.LevelTwoPassword.ToSecureString().Compare(password))
                return ACCESS_LEVEL.CONFIGURATION_LEVEL_2;
            else if (pwd1.Compare(password))
                return ACCESS_LEVEL.CONFIGURATION_LEVEL_1;
            else return ACCESS_LEVEL.OBSERVER;
        }
    }
}
