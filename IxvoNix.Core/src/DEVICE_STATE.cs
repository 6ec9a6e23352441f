/*
 * Device connection states with Polish labels, numbered 0 to 4, plus UNDEFINED as 255, the largest
 * byte value, which has no label.
 */
using System.ComponentModel;

namespace IxvoNix.Core
{
    public enum DEVICE_STATE
    {
        [Description("Nie połączono")]
        OFFLINE = 0,
        [Description("Zsynchornizowano")]
        IN_SYNC = 1,
        [Description("Niezsynchronizowano")]
        NOT_IN_SYNC = 2,
        [Description("Błąd komunikacji")]
        ERROR = 3,
        [Description("Połączono")]
        CONNECTED = 4,
        UNDEFINED = 255
    }
}
