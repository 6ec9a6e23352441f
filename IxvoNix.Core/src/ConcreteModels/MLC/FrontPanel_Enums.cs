/*
 * Three front panel enums share this file. The default access level runs from NONE 0 to TWO 2,
 * button functions carry explicit numbers 0 to 10, and button colours have no labels.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    public enum FRONTPANEL_DEFAULT_ACCESS_LEVEL
    {
        [Description("Zerowy")]
        NONE,
        [Description("Pierwszy")]
        ONE,
        [Description("Drugi")]
        TWO,
    }
}

namespace IxvoNix.Core.ConcreteModels.MLC
{
    public enum BUTTON_FUNCTION
    {
        [Description("F1")]
        F1 = 0,
        [Description("F2")]
        F2 = 1,
        [Description("F3")]
        F3 = 2,
        [Description("F4")]
        F4 = 3,
        [Description("F5")]
        F5 = 4,
        [Description("F6")]
        F6 = 5,
        [Description("ON/OFF")]
        ON_OFF_ALARMS = 6,
        /// <summary>
        /// CLEAR_ALARMS and CLEAR_LEDS share the label "C", so a description alone cannot tell them
        /// apart; their values, 7 and 9, can.
        /// </summary>
        [Description("C")]
        CLEAR_ALARMS = 7,
        [Description("TEST")]
        TEST_LEDS = 8,
        [Description("C")]
        CLEAR_LEDS = 9,
        [Description("")]
        NONE = 10
    }
}

namespace IxvoNix.Core.ConcreteModels.MLC
{
    public enum BUTTON_COLOR
    {
        BLUE,
        RED,
        GRAY
    }
}
