/*
 * Display precision where the member index is the digit count minus one, so ONE_DIGIT is 0 and
 * shows 0.1.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum MEASUREMENT_PRECISION
    {
        [Description("0.1")]
        ONE_DIGIT,
        [Description("0.01")]
        TWO_DIGITS,
        [Description("0.001")]
        THREE_DIGITS
    }
}
