/*
 * Lists the allowed serial data-bit counts, 5 to 8. Each value equals its count.
 */
using System.ComponentModel;

namespace IxvoNix.Connect.Enums
{
    public enum DATA_BITS
    {
        [Description("5")]
        FIVE = 5,
        [Description("6")]
        SIX = 6,
        [Description("7")]
        SEVEN = 7,
        [Description("8")]
        EIGHT = 8 
    }
}
