using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    /// <summary>
    /// Analog_4_20 is fixed at 5; none stands for a source that is not analog.
    /// </summary>
    public enum SignalType
    {
        [Description("Brak")]
        none = 0,
        [Description("4-20 mA")]
        Analog_4_20 = 5
    }
}
