/*
 * Schematic node states, each with a Polish Description for display; the text for MAPPING_ERROR
 * reads as "inactive", not as an error.
 */
using System.ComponentModel;

namespace IxvoNix.ViewModels.Schematics.Enums
{
    public enum NODE_STATE
    {
        [Description("Stan nieprawidłowy")]
        NONE,
        [Description("Otwarty")]
        OPEN,
        [Description("Zamknięty")]
        CLOSE,
        [Description("W teście")]
        TEST,
        [Description("Błąd")]
        ERROR,
        [Description("Nieaktywny")]
        MAPPING_ERROR
    }
}
