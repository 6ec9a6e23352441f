/*
 * Ways a function combines its channels, as the Polish descriptions state: inactive, a single
 * channel, OR, AND, or the difference of two.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum FUNCTION_TYPE
    {
        /// <summary>
        /// INACTIVE is 0, so a default value reads as inactive.
        /// </summary>
        [Description("Nieaktywny")]
        INACTIVE,
        [Description("Pojedynczy kanał")]
        SINGLE_TRACK,
        [Description("Suma kanałów (OR)")]
        OR_OF_TRACKS,
        [Description("Iloczyn kanałów (AND)")]
        AND_OF_TRACKS,
        [Description("Różnica dwóch kanałów")]
        TRACKS_SUBSTRACTION
    }
}
