/*
 * Color codes 0 to 7 with Polish display names, where NONE is 0.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    /// <summary>
    /// The numbers add up across members: CYAN 3 is BLUE 1 plus GREEN 2, and WHITE 7 is BLUE 1,
    /// GREEN 2 and RED 4 together.
    /// </summary>
    public enum CZAZNT_COLOR : Int32
    {
        [Description("Brak")]
        NONE = 0,
        [Description("Niebieski")]
        BLUE = 1,
        [Description("Zielony")]
        GREEN = 2,
        [Description("Cyjan")]
        CYAN = 3,
        [Description("Czerwony")]
        RED = 4,
        [Description("Magenta")]
        MAGENTA = 5,
        [Description("Żółty")]
        YELLOW = 6,
        [Description("Biały")]
        WHITE = 7
    }
}
