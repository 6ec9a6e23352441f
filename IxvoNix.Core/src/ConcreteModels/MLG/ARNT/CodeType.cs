/*
 * Code types numbered implicitly from Binary 0 to NONE 5. The AWZ CODETYPE starts at 1, so BCD is
 * 1 here but 2 there.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public enum CodeType
    {
        [Description("Binarny")]
        Binary,
        [Description("BCD")]
        BCD,
        [Description("Graya")]
        Grey,
        [Description("Energopomiar")]
        ENERGOPOMIAR,
        [Description("Niestandardowy")]
        CLIENT,
        [Description("Brak")]
        NONE
    }
}
