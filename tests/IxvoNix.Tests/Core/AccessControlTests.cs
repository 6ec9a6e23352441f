/*
 * Logs in as a CZAZNT_MLG user whose name, PIN and level have gone through the device pages. A
 * wrong PIN must leave the access level unchanged, the right PIN must grant EDIT, and logging out
 * must drop the device to OBSERVER.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using Xunit;

namespace IxvoNix.Tests.Core
{
    public class AccessControlTests
    {
        [Fact]
        public void DeviceUserReadFromThePagesLogsInWithThePinOnly()
        {
            ConfigurationObjectDatabase.Load();
            var device = ConfigurationObjectDatabase.GetDevice<CZAZNT_MLG>();
            device.UsersConfig[0].Name = "Operator";
            device.UsersConfig[0].Pin = "1234";
            device.UsersConfig[0].Level = CZAZNTUserLevel.EDIT;
            // Translating to pages and back leaves the user as it would be read from a device, and
            // that form is what LogIn is tested against.
            device.Translate(device.Translate());
            var user = device.UsersConfig[0];
            var before = device.AccessLevel;

            Assert.False(AccessControl.Instance.LogIn(device, user, "4321".ToSecureString()));
            Assert.Equal(before, device.AccessLevel);
            Assert.True(AccessControl.Instance.LogIn(device, user, "1234".ToSecureString()));
            Assert.Equal(ACCESS_LEVEL.EDIT, device.AccessLevel);

            AccessControl.Instance.LogOut();
            Assert.Equal(ACCESS_LEVEL.OBSERVER, device.AccessLevel);
        }
    }
}
