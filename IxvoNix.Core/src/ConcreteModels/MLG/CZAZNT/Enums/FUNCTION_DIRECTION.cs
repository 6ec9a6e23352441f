/*
 * Direction flag where UNDER is 0, so a default value reads as UNDER.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum FUNCTION_DIRECTION
    {
        [Description("Podkryterialne")]
        UNDER,
        [Description("Nadkryterialne")]
        OVER
    }
}
