/*
 * Schematic identifiers stored as 16-bit unsigned values and grouped by letter, with each letter
 * owning one decade: A starts at 1, B at 11, C at 21, D at 31, E at 41, G at 51 and H at 61.
 * Within a group the ones digit matches the number in the Description text, so CZAZ_C4 is 24 and
 * displays as C4.
 */
using System;
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNT_SCHEMATIC : UInt16
    {
        #region None
        /// <summary>
        /// CZAZ_NONE is 0, which lies outside every letter decade.
        /// </summary>
        [Description("Brak")]
        CZAZ_NONE = 0,
        #endregion

        #region A
        [Description("A1")]
        CZAZ_A1 = 1,
        [Description("A2")]
        CZAZ_A2 = 2,
        [Description("A3")]
        CZAZ_A3 = 3,
        [Description("A4")]
        CZAZ_A4 = 4,
        [Description("A5")]
        CZAZ_A5 = 5,
        [Description("A6")]
        CZAZ_A6 = 6,
        [Description("A7")]
        CZAZ_A7 = 7,
        #endregion

        #region B
        [Description("B1")]
        CZAZ_B1 = 11,
        [Description("B2")]
        CZAZ_B2 = 12,
        [Description("B3")]
        CZAZ_B3 = 13,
        [Description("B4")]
        CZAZ_B4 = 14,
        [Description("B5")]
        CZAZ_B5 = 15,
        #endregion

        #region C
        [Description("C1")]
        CZAZ_C1 = 21,
        [Description("C2")]
        CZAZ_C2 = 22,
        [Description("C3")]
        CZAZ_C3 = 23,
        [Description("C4")]
        CZAZ_C4 = 24,
        [Description("C5")]
        CZAZ_C5 = 25,
        [Description("C6")]
        CZAZ_C6 = 26,
        [Description("C7")]
        CZAZ_C7 = 27,
        [Description("C8")]
        CZAZ_C8 = 28,
        #endregion

        #region D
        /// <summary>
        /// Group D skips D4 to D6, so 34 to 36 are unused and only 31, 32, 33 and 37 exist.
        /// </summary>
        [Description("D1")]
        CZAZ_D1 = 31,
        [Description("D2")]
        CZAZ_D2 = 32,
        [Description("D3")]
        CZAZ_D3 = 33,
        [Description("D7")]
        CZAZ_D7 = 37,
        #endregion

        #region E
        [Description("E1")]
        CZAZ_E1 = 41,
        [Description("E2")]
        CZAZ_E2 = 42,
        [Description("E3")]
        CZAZ_E3 = 43,
        [Description("E4")]
        CZAZ_E4 = 44,
        [Description("E5")]
        CZAZ_E5 = 45,
        [Description("E6")]
        CZAZ_E6 = 46,
        [Description("E7")]
        CZAZ_E7 = 47,
        #endregion

        #region G
        /// <summary>
        /// No F group exists, so the decade after E goes to G.
        /// </summary>
        [Description("G1")]
        CZAZ_G1 = 51,
        [Description("G2")]
        CZAZ_G2 = 52,
        [Description("G3")]
        CZAZ_G3 = 53,
        [Description("G4")]
        CZAZ_G4 = 54,
        [Description("G5")]
        CZAZ_G5 = 55,
        #endregion

        /// <summary>
        /// The H members sit outside any region block but follow the same decade rule, giving 61 to
        /// 64.
        /// </summary>
        [Description("H1")]
        CZAZ_H1 = 61,
        [Description("H2")]
        CZAZ_H2 = 62,
        [Description("H3")]
        CZAZ_H3 = 63,
        [Description("H4")]
        CZAZ_H4 = 64
    }
}
