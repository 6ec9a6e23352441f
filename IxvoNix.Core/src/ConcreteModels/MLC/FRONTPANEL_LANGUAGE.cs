/*
 * Front panel display languages, each labelled in its own language. Numbering is implicit, from
 * POLISH 0 to LITV 9, so declaration order fixes each stored value.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    public enum FRONTPANEL_LANGUAGE
    {
        [Description("Polski")]
        POLISH,
        [Description("English")]
        ENGLISH,
        [Description("Deutsch")]
        GERMAN,
        [Description("Italiano")]
        ITALIAN,
        [Description("Francais")]
        FRENCH,
        [Description("český")]
        CZECH,
        [Description("Slovenský")]
        SLOVAK,
        [Description("Español")]
        SPANISH,
        [Description("русский")]
        RUSSIAN,
        [Description("Lietuvos")]
        LITV
    }
}
