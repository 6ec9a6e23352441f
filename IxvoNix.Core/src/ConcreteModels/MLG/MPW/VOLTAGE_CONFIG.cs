/*
 * Supply voltage pairs numbered 0 to 3. Member names put the lower voltage first, while the
 * Description text puts 220 or 110 first.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.MPW
{
    public enum VOLTAGE_CONFIG : Int32
    {
        [Description("220/24V DC")]
        _24_220_VDC = 0,
        [Description("220/48V DC")]
        _48_220_VDC = 1,
        [Description("110/24V DC")]
        _24_110_VDC = 2,
        [Description("110/48V DC")]
        _48_110_VDC = 3
    }
}
