/*
 * Contact states with Polish display texts, where 0 marks a transitional state or a field type
 * with no such element, and 3 marks a discrepancy.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNT_COUPLER_STATE : Int32
    {
        [Description("Stan przejściowy lub brak elementu w danym typie pola")]
        INVALID_STATE = 0,
        [Description("Styk otwarty")]
        OPENED = 1,
        [Description("Styk zamknięty")]
        CLOSED = 2,
        [Description("Niezgodność")]
        DISCREPANCY = 3
    }
}
