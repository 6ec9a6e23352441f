/*
 * Service buffer kinds, where automation statuses are 0 and safety module statuses are 1.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum SERVICE_BUFFERS_TYPE
    {
        [Description("Statusy automatyk")]
        AUTOMATION_STATUSES,
        [Description("Statusy zabezpieczeń")]
        SAFETY_MODULES_STATUSES
    }
}
