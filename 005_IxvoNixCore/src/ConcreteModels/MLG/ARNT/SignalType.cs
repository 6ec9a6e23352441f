using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    /// <summary>
    /// The only member is fixed at 5.
    /// </summary>
    public enum SignalType
    {
        [Description("4-20 mA")]
        Analog_4_20 = 5
    }
}
