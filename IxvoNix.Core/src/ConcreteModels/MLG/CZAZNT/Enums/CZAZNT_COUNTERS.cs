/*
 * Zero-based counter selectors, numbered 0 to 2 with no gaps.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNT_COUNTERS : int
    {
        SAFETY_TRIGGERS = 0,
        FLOATING_POINT = 1,
        FIXED_POINT = 2
    }
}
