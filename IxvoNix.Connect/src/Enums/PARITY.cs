/*
 * Serial parity choices. The values match System.IO.Ports.Parity: None 0, Odd 1, Even 2.
 */
using System.ComponentModel;

namespace IxvoNix.Connect.Enums
{
    public enum PARITY
    {
        [Description("Brak")]
        NONE = 0,
        [Description("Parzysta")]
        EVEN = 2,
        [Description("Nieparzysta")]
        ODD = 1,
    };
}
