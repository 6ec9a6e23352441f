/*
 * CASE_ options where 0 means not set, and the A region holds the three sized variants numbered 1
 * to 3.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZ_EXECUTION : int
    {
        #region None
        [Description("Nie ustawiono")]
        NONE = 0,
        #endregion

        #region A
        [Description("38TE")]
        CASE_38TE = 1,
        [Description("48TE")]
        CASE_48TE = 2,
        [Description("58TE")]
        CASE_58TE = 3
        #endregion
    }
}
