/*
 * Measurement scaling choices, numbered 0 to 2 in this order: relative, absolute secondary and
 * absolute primary.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum MEASUREMENT_TYPE
    {
        [Description("Wartość względna")]
        RELATIVE,
        [Description("Wartość bezwzględna wtórna")]
        ABSOLUTE_SECONDARY,
        [Description("Wartość bezwzględna pierwotna")]
        ABSOLUTE_PRIMARY
    }
}
