/*
 * Rotation control setting with Polish labels; NONE is 0, LEFT is 1 and RIGHT is 2.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum ROTATION_CONTROL_TYPE
    {
        [Description("Wyłączona")]
        NONE = 0,
        [Description("W lewo")]
        LEFT = 1,
        [Description("W prawo")]
        RIGHT = 2
    }
}
