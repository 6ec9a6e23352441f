/*
 * Input voltage type, with DC as 0 and AC as 1.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum INPUT_VOLTAGE
    {
        [Description("DC")]
        DC = 0,
        [Description("AC")]
        AC = 1
    }
}
