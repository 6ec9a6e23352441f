/*
 * Set roles: OTHER is 0, followed by BASIC as 1 and RESERVE as 2.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum SET_TYPE
    {
        [Description("Inny")]
        OTHER,
        [Description("Podstawowy")]
        BASIC,
        [Description("Rezerwowy")]
        RESERVE
    }
}
