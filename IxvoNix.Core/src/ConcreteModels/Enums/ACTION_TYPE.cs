/*
 * Action kinds with Polish labels. Only DEFAULT is numbered explicitly, so the others follow
 * implicitly as 1 to 11.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.Enums
{
    public enum ACTION_TYPE
    {
        [Description("Domyślnie")]
        DEFAULT = 0,
        [Description("Kasowanie akustyki")]
        ACOUSTICS_UNSET,
        [Description("Kasowanie LED")]
        LED_UNSET,
        [Description("Kasowanie LED i akustyki")]
        LED_ACOUSTICS_UNSET,
        [Description("Próba LED")]
        LED_TEST,
        [Description("Akustyka On/Off")]
        ACOUSTICS_ON_OFF,
        /// <summary>
        /// FUNCTION_1 is 6 and FUNCTION_6 is 11; inserting a member above shifts these numbers.
        /// </summary>
        [Description("Funkcja F1")]
        FUNCTION_1,
        [Description("Funkcja F2")]
        FUNCTION_2,
        [Description("Funkcja F3")]
        FUNCTION_3,
        [Description("Funkcja F4")]
        FUNCTION_4,
        [Description("Funkcja F5")]
        FUNCTION_5,
        [Description("Funkcja F6")]
        FUNCTION_6
    }
}
