/*
 * Button state with Polish labels: POWERED is 0, NOT_POWERED is 1 and BLOCKED is 2.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    public enum BUTTON_STATE
    {
        [Description("Aktywny")]
        POWERED,
        [Description("Nieaktywny")]
        NOT_POWERED,
        [Description("Zblokowany")]
        BLOCKED
    }
}
