/*
 * Excitation kind with Polish labels: HIGH is 0 and LOW is 1.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum EXCITEMENT_TYPE
    {
        [Description("Podanie napięcia")]
        HIGH,
        [Description("Zanik napięcia")]
        LOW
    }
}
