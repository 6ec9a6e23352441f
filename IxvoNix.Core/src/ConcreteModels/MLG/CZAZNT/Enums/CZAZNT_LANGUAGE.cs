/*
 * Zero-based language selectors whose Description text repeats each member's name.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNT_LANGUAGE : Int32
    {
        [Description("PL")]
        PL = 0,
        [Description("EN")]
        EN = 1,
        [Description("DE")]
        DE = 2
    }
}
