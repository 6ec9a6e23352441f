/*
 * Transformer type with Polish labels, with DOUBLE as 0 and TRIPLE as 1.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public enum ARNT_TRANSFORMATOR_TYPE
    {
        [Description("Dwuuzwojeniowy")]
        DOUBLE = 0,

        [Description("Trójuzwojeniowy")]
        TRIPLE = 1,
    }
}
