/*
 * Switching-device kinds for schematic nodes, each with a Polish Description; NONE means no
 * device, and the last kind combines isolator and earth switch.
 */
using System.ComponentModel;

namespace IxvoNix.ViewModels.Schematics.Enums
{
    public enum NODE_TYPE
    {
        [Description("Brak")]
        NONE,
        [Description("Wyłącznik")]
        CIRCUIT_BREAKER,
        [Description("Odłącznik")]
        ISOLATOR,
        [Description("Uziemnik")]
        EARTH_SWITCH,
        [Description("Odłącznik-Uziemnik")]
        ISOLATOR_EARTH_SWITCH
    }
}
