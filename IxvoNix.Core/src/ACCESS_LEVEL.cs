/*
 * Ranks user and device permissions, with Polish display labels. Numbers grow in declaration order
 * from OBSERVER 0 to DEBUG 999, with gaps. UserBank.GetDefault sorts by these values, so
 * renumbering can change which user becomes the default.
 */
using System.ComponentModel;

namespace IxvoNix.Core
{
    public enum ACCESS_LEVEL
    {
        [Description("Obserwator")]
        OBSERVER = 0,

        [Description("Sterowanie")]
        CONTROL = 1,

        [Description("Konfigurator - poziom 1")]
        CONFIGURATION_LEVEL_1 = 5,

        [Description("Edycja")]
        EDIT = 6,

        [Description("Konfigurator - poziom 2")]
        CONFIGURATION_LEVEL_2 = 10,

        [Description("Administrator")]
        ADMIN = 15,

        [Description("Serwis")]
        SERVICE = 20,

        [Description("Producent")]
        PRODUCENT = 21,

        [Description("Developer")]
        DEBUG = 999
    }
}
