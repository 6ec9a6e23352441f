/*
 * Connection layouts: TRIANGLE is 0, STAR is 1, and the V layouts take the even values 2, 4 and 6.
 * The values 3 and 5 name no member.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CONNECTION_LAYOUT
    {
        [Description("Δ")]
        TRIANGLE = 0,
        [Description("Y")]
        STAR = 1,
        [Description("V: U23-U31")]
        V_U23_U31 = 2,
        [Description("V: U31-U12")]
        V_U31_U12 = 4,
        [Description("V: U12-U23")]
        V_U12_U23 = 6
    }
}
