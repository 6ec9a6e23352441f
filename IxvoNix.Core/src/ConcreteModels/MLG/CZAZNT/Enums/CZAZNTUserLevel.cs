/*
 * Ranks user access levels from 1 to 4, each with a Polish display text in its Description
 * attribute.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNTUserLevel
    {
        [Description("Sterowanie")]
        CONTROL = 1,
        [Description("Edycja")]
        EDIT = 2,
        [Description("Administrator")]
        ADMIN = 3,
        [Description("Producent")]
        PRODUCENT = 4
    }
}
