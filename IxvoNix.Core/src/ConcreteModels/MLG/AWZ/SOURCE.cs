/*
 * Sources numbered 1 to 4 that match InputSource value for value; for example, Port_2 and Port2
 * are both 3.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public enum SOURCE
    {
        [Description("Moduł wejść")]
        InputModule = 1,
        [Description("Port 1")]
        Port_1 = 2,
        [Description("Port 2")]
        Port_2 = 3,
        [Description("Port 3")]
        Port_3 = 4
    }
}
