/*
 * Frequency choices whose values start at 1, so 0 matches no member.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum FREQUENCY
    {
        [Description("50 HZ")]
        FIFTY = 1,
        [Description("60 HZ")]
        SIXTY = 2
    }
}
