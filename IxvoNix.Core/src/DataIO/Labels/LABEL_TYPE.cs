/*
 * Label kinds 0 to 4 with Polish texts: module header, track, LED group, single LED and other.
 */
using System.ComponentModel;

namespace IxvoNix.Core.DataIO.Labels
{
    public enum LABEL_TYPE : int
    {
        [Description("Etykieta modułu")]
        HEADER = 0,
        [Description("Etykieta toru")]
        TRACK = 1,
        [Description("Etykieta grupy diód LED")]
        LED_GROUP = 2,
        [Description("Etykieta diody LED")]
        LED = 3,
        [Description("Inna etykieta")]
        OTHER = 4
    }
}
