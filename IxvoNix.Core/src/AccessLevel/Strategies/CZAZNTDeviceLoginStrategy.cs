/*
 * Logs in to CZAZNT_MLG devices. It compares the given password with the PIN of a CZAZNTUser, then
 * maps that user's device level to ACCESS_LEVEL. Use throws ArgumentException when the object is
 * not a CZAZNT_MLG or the user is not a CZAZNTUser, including when the user is null. A PIN
 * mismatch yields OBSERVER rather than an error.
 */
using System;
using System.Security;
using Common.Library;
using IxvoNix.Core.AccessLevel.Interfaces;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;

namespace IxvoNix.Core.AccessLevel.Strategies
{
    public class CZAZNTDeviceLoginStrategy : IDeviceLoginStrategy
    {
        public CZAZNTDeviceLoginStrategy()
        {

        }

        /// <summary>
        /// Shared instance; the class holds no fields, so this one instance holds no per-caller
        /// state.
        /// </summary>
        public static IDeviceLoginStrategy Instance { get; } = new CZAZNTDeviceLoginStrategy();

        public bool Applies(ConfigurationObject obj)
            => obj is CZAZNT_MLG;

        public ACCESS_LEVEL Use(ConfigurationObject obj, SecureString password, IDeviceUser user)
        {
            if (!(obj is CZAZNT_MLG))
                throw new ArgumentException("CZAZNTDeviceLoginStrategy suports only ConfigurationObjects of type CZAZNT_MLG");

            // The pattern match both rejects null and binds czu, which the PIN and level reads
            // below depend on.
            if (!(user is CZAZNTUser czu))
                throw new ArgumentException("No user was specified or object was not of type CZAZNTUser");

            SecureString czazntSecureString = czu.Pin.ToSecureString();

            if (!czazntSecureString.Compare(password))
            {
                return ACCESS_LEVEL.OBSERVER;
            }

            return RemapCzazntAccessLevel(czu.Level);
        }

        /// <summary>
        /// Only CONTROL, EDIT, ADMIN and PRODUCENT are mapped. Any other CZAZNTUserLevel value
        /// falls to default and throws, even after a correct PIN.
        /// </summary>
        private ACCESS_LEVEL RemapCzazntAccessLevel(CZAZNTUserLevel level)
        {
            switch (level)
            {
                case CZAZNTUserLevel.CONTROL:
                    return ACCESS_LEVEL.CONTROL;
                case CZAZNTUserLevel.EDIT:
                    return ACCESS_LEVEL.EDIT;
                case CZAZNTUserLevel.ADMIN:
                    return ACCESS_LEVEL.ADMIN;
                case CZAZNTUserLevel.PRODUCENT:
                    return ACCESS_LEVEL.PRODUCENT;
                default:
                    throw new ArgumentException("Invalid CZAZNT Access level value.");
            }
        }
    }
}
