/*
 * CZAZNT buffer kinds with Polish labels, numbered implicitly from STATUS 0 to SERVICE 7. Values
 * follow declaration order, so adding a member in the middle renumbers every member after it.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum BUFFERS_TYPE
    {
        [Description("Stan i sterowanie")]
        STATUS,
        [Description("Stany I/O")]
        TRACKS,
        [Description("Pomiary")]
        MEASUREMENTS,
        [Description("Alarmy")]
        ALARMS,
        [Description("Statusy automatyk")]
        AUTOMATION_STATUSES,
        [Description("Statusy zabezpieczeń")]
        SAFETY_MODULES_STATUSES,
        [Description("Stany bitowe")]
        BIT_STATES,
        [Description("Serwis")]
        SERVICE
    }
}
