/*
 * LED colours with Polish labels, listed out of numeric order. The numbers act as bits, red 1,
 * blue 2 and green 4, and mixed colours are sums: YELLOW 5 = 1 + 4 and WHITE 7 = all three.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    public enum LEDColor
    {
        [Description("Wyłączone")]
        NONE = 0,
        [Description("Czerwony")]
        RED = 1,
        [Description("Zielony")]
        GREEN = 4,
        [Description("Niebieski")]
        BLUE = 2,
        [Description("Żółty")]
        YELLOW = 5,
        [Description("Magenta")]
        MAGENTA = 3,
        [Description("Cyjanowy")]
        CYAN = 6,
        [Description("Biały")]
        WHITE = 7,
    }
}
