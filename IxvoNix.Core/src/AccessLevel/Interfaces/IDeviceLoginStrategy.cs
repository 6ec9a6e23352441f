/*
 * Strategy contract: Applies picks the objects a strategy handles, and Use maps a password and
 * user to an access level.
 */
using IxvoNix.Core.ConcreteModels;
using System.Security;

namespace IxvoNix.Core.AccessLevel.Interfaces
{
    public interface IDeviceLoginStrategy
    {
        bool Applies(ConfigurationObject obj);
        ACCESS_LEVEL Use(ConfigurationObject obj, SecureString password, IDeviceUser user);
    }
}
