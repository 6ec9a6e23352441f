/*
 * Serial stop-bit counts. Each value equals its count and matches System.IO.Ports.StopBits One and
 * Two.
 */
using System.ComponentModel;

namespace IxvoNix.Connect.Enums
{
    public enum STOP_BITS
    {
        [Description("Jeden")]
        ONE = 1,
        [Description("Dwa")]
        TWO = 2,
    };
}
