/*
 * Input sources numbered 1 to 4, with the same numbers and labels as SOURCE but different member
 * names.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public enum InputSource
    {
        [Description("Moduł wejść")]
        InputModule = 1,
        [Description("Port 1")]
        Port1 = 2,
        [Description("Port 2")]
        Port2 = 3,
        [Description("Port 3")]
        Port3 = 4,
    }
}
