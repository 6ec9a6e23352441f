/*
 * Setting set numbers stored as 16-bit unsigned values, where each member's value equals its set
 * number and NONE is 0.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum SETS : UInt16
    {
        [Description("Brak")]
        NONE = 0,
        [Description("Zestaw 1")]
        FIRST = 1,
        [Description("Zestaw 2")]
        SECOND = 2,
        [Description("Zestaw 3")]
        THIRD = 3,
        [Description("Zestaw 4")]
        FOURTH = 4
    }
}
