/*
 * Operating modes 0 to 4 with Polish display texts.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNT_OPERATING_MODE : Int32
    {
        [Description("Zespół odstawiony")]
        OFF = 0,
        [Description("Praca")]
        ON = 1,
        [Description("Praca remontowa")]
        TST = 2,
        [Description("Test wyjść")]
        REL = 3,
        [Description("Symulacja wejść")]
        PLC = 4,
        /// <summary>
        /// PLC_INP is PLC with bit 256 set, giving 260, and its Description text is the same as
        /// PLC's, so a lookup by description cannot tell the two apart.
        /// </summary>
        [Description("Symulacja wejść")]
        PLC_INP = PLC | 256
    }
}
