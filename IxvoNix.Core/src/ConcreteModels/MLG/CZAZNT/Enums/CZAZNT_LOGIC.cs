/*
 * Logic variants with no explicit values, so they number 0 to 4 in declaration order, and
 * reordering the members changes their stored numbers.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNT_LOGIC : Int32
    {
        [Description("Brak")]
        CZAZ_NONE,
        [Description("CZAZ-NT-U")]
        CZAZ_UU,
        [Description("CZAZ-NT-UM")]
        CZAZ_UM,
        [Description("CZAZ-NT-L")]
        CZAZ_LL,
        [Description("CZAZ-NT-CR")]
        CZAZ_CR
    }
}
