/*
 * Event-type filter values with Polish display descriptions, and three CZAZNT event register
 * identifiers.
 */
using System.ComponentModel;

namespace IxvoNix.ViewModels.Events.Enums
{
    public enum EVENT_TYPE
    {
        [Description("Dowolny")]
        ANY,
        [Description("Rozpoczęcie")]
        START,
        [Description("Zakończenie")]
        END
    }

    public enum CZAZNT_EVENTS_REGISTER
    {
        ARZ, ARS, ARP
    }
}
