/*
 * A device-side user account that exposes its login and a numeric level.
 */
namespace IxvoNix.Core.AccessLevel.Interfaces
{
    public interface IDeviceUser
    {
        string Login { get; }
        int Level { get; }
    }
}
