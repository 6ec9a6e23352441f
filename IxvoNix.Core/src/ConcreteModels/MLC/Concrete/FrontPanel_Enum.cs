/*
 * Front panel schematics and a single configuration for this panel kind, with Polish labels. The
 * schematics count up implicitly from 50 to 57, and FRONTPANEL_CONFIG holds only TWO_INPUTS_CLUTCH
 * as 6.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete
{
    public enum FRONTPANEL_SCHEMATICS
    {
        [Description("Dwa dopływy")]
        TWO_INPUTS = 50,

        [Description("Dwa dopływy + sprzęgło")]
        TWO_INPUTS_CLUTCH,

        [Description("Dopływ, agregat L, sprzęgło")]
        INPUT_GEN_L_CLUTCH,

        [Description("Dopływ, agregat P, sprzęgło")]
        INPUT_GEN_P_CLUTCH,

        [Description("Dopływ, agregat L")]
        INPUT_GEN_L,

        [Description("Dopływ, agregat P")]
        INPUT_GEN_P,

        [Description("Dwa dopływy, agregat L")]
        TWO_INPUTS_GEN_L,

        [Description("Dwa dopływy, agregat P")]
        TWO_INPUTS_GEN_P
    }
    /// <summary>
    /// Uses the same 6 that the AZRFront FRONTPANEL_CONFIG gives this name.
    /// </summary>
    public enum FRONTPANEL_CONFIG
    {
        [Description("Dwa dopływy, sprzęgło")]
        TWO_INPUTS_CLUTCH = 6,
    }
}
