/*
 * Rotation order, ABC or ACB, with values starting at 1, leaving 0 unassigned.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum ROTATION_DIRECTION
    {
        [Description("ABC")]
        ABC = 1,
        [Description("ACB")]
        ACB = 2
    }
}
