/*
 * Event sources numbered 0 to 2 by declaration order, each with a Polish display text.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum EVENTS_SOURCE
    {
        [Description("Zdarzenia")]
        GENERAL_EVENTS,
        [Description("Zdarzenia systemowe")]
        SYSTEM_EVENTS,
        [Description("Pobudzenia")]
        EXCITEMENTS
    }
}
