/*
 * Front panel schematics and configurations with Polish labels. FRONTPANEL_SCHEMATICS starts at 50
 * and counts up implicitly to 63 for its fourteenth member,
 * THREE_SECTIONS_TWO_CLUTCHES_TWO_INPUTS_ONE_INPUT_GEN. FRONTPANEL_CONFIG starts at 6, giving 6, 7
 * and 8. Inserting or reordering members shifts every later number.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLC.AZRFront
{
    /// <summary>
    /// The same enum names exist in ConcreteModels.MLC.Concrete with different members. For
    /// example, 52 here is TWO_INPUTS_CLUTCH_GEN_LEFT but INPUT_GEN_L_CLUTCH there, so values do
    /// not carry over between the two types.
    /// </summary>
    public enum FRONTPANEL_SCHEMATICS
    {
        [Description("Dwa dopływy")]
        TWO_INPUTS = 50,

        [Description("Dwa dopływy, sprzęgło")]
        TWO_INPUTS_CLUTCH,

        [Description("Dwa dopływy, agregat z lewej, sprzęgło")]
        TWO_INPUTS_CLUTCH_GEN_LEFT,

        [Description("Dwa dopływy, agregat z prawej, sprzęgło")]
        TWO_INPUTS_CLUTCH_GEN_RIGHT,

        [Description("Trzy dopływy, dwa z lewej, sprzęgło")]
        THREE_INPUTS_TWO_LEFT_CLUTCH,

        [Description("Trzy dopływy, dwa z prawej, sprzęgło")]
        THREE_INPUTS_TWO_RIGHT_CLUTCH,

        [Description("Trzy dopływy, jeden wspólny, sprzęgło(W1)")]
        THREE_INPUTS_ONE_COMMON_CLUTCH_W1,

        [Description("Trzy dopływy, jeden wspólny, sprzęgło(W2)")]
        THREE_INPUTS_ONE_COMMON_CLUTCH_W2,

        [Description("Cztery dopływy, sprzęgło")]
        FOUR_INPUTS_CLUTCH,

        [Description("Cztery dopływy, dwa agregaty, sprzęgło, sekcyjne(w1)")]
        FOUR_INPUTS_TWO_GENS_CLUTCH_SECTION_W1,

        [Description("Cztery dopływy, dwa agregaty, sprzęgło, sekcyjne(21)")]
        FOUR_INPUTS_TWO_GENS_CLUTCH_SECTION_21,

        [Description("Dwie sekcje B zasilane z A, dwa agregaty")]
        TWO_SECTIONS_B_POWER_A_TWO_GENS,

        [Description("Trzy sekcje, dwa sprzęgła")]
        THREE_SECTIONS_TWO_CLUTCHES,

        [Description("Trzy sekcje, dwa sprzęgła, dwa dopływy, jeden dopływ, agregat")]
        THREE_SECTIONS_TWO_CLUTCHES_TWO_INPUTS_ONE_INPUT_GEN
    }

    /// <summary>
    /// TWO_INPUTS_CLUTCH is 6 and FOUR_INPUTS_CLUTCH is 7 here, unlike the 51 and 58 the same names
    /// have in FRONTPANEL_SCHEMATICS.
    /// </summary>
    public enum FRONTPANEL_CONFIG
    {
        [Description("Dwa dopływy, sprzęgło")]
        TWO_INPUTS_CLUTCH = 6,

        [Description("Cztery dopływy, sprzęgło")]
        FOUR_INPUTS_CLUTCH,

        [Description("Cztery dopływy, dwa agregaty, sprzęgło")]
        FOUR_INPUTS_TWO_GENS_CLUTCH
    }
}
