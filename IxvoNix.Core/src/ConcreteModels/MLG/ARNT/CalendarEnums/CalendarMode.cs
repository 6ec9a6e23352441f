/*
 * Calendar-related enums for ARNT, all with Polish labels. Every enum except SourceType is nested
 * in the static partial class CalendarEnums, whose parts are spread through this file. SourceType
 * sits directly in the namespace, so it takes no CalendarEnums qualifier.
 */
using System.ComponentModel;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    /// <summary>
    /// The calendar enums, nested so that "using static ...ARNT.CalendarEnums" reaches them.
    /// </summary>
    public static partial class CalendarEnums
    {
    /// <summary>
    /// VALUE is 0, and DAILY to YEARLY are 1 to 4.
    /// </summary>
    public enum CALENDAR_TYPE
    {
        [Description("Bez zmiany czasu")]
        VALUE,
        [Description("Dzienny")]
        DAILY,
        [Description("Tygodniowy")]
        WEEKLY,
        [Description("Miesięczny")]
        MONTHLY,
        [Description("Roczny")]
        YEARLY
    }
    }
}
namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    /// <summary>
    /// Declared outside CalendarEnums, so a using static directive for CalendarEnums does not bring
    /// it in; DIGITAL is 0 and ANALOG is 1.
    /// </summary>
    public enum SourceType
    {
        [Description("Sygnał cyfrowy")]
        DIGITAL,
        [Description("Sygnał analogowy")]
        ANALOG,
    }
}
namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public static partial class CalendarEnums
    {
    /// <summary>
    /// Which coil measurement is used; the value is the entry's top two bits on the device.
    /// </summary>
    public enum COIL_MEASUREMENT_TYPE
    {
        /// <summary>
        /// SN1 0, SN2 1, HIGH_VOLTAGE 2 and Inductance 3 use every two-bit pattern, from 00 to 11.
        /// </summary>
        [Description("SN1")]
        SN1,
        [Description("SN2")]
        SN2,
        [Description("Wyższy")]
        HIGH_VOLTAGE,
        [Description("Indukcyjność")]
        Inductance
    }
    }
}
namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public static partial class CalendarEnums
    {
    /// <summary>
    /// View modes numbered implicitly from LIST 0 to Daily 4.
    /// </summary>
    public enum VIEW_MODE
    {
        [Description("Lista")]
        LIST,
        [Description("Kalendarz")]
        CALENDAR,
        [Description("Wykres")]
        CHART,
        [Description("Banki")]
        Banks,
        [Description("Dzienny")]
        Daily
    }
    }
}
namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public static partial class CalendarEnums
    {
    /// <summary>
    /// Zero-based, from JANUARY 0 to DECEMBER 11, whereas DateTime.Month runs 1 to 12, so March is
    /// 2 here but 3 there.
    /// </summary>
    public enum MONTH
    {
        [Description("Styczeń")]
        JANUARY,
        [Description("Luty")]
        FEBRUARY,
        [Description("Marzec")]
        MARCH,
        [Description("Kwiecień")]
        APRIL,
        [Description("Maj")]
        MAY,
        [Description("Czerwiec")]
        JUNE,
        [Description("Lipiec")]
        JULY,
        [Description("Sierpień")]
        AUGUST,
        [Description("Wrzesień")]
        SEPTEMBER,
        [Description("Październik")]
        OCTOBER,
        [Description("Listopad")]
        NOVEMBER,
        [Description("Grudzień")]
        DECEMBER,
    }
    }
}
namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public static partial class CalendarEnums
    {
    /// <summary>
    /// Explicitly 1 to 7 starting at MONDAY. System.DayOfWeek also has Monday as 1 but Sunday as 0,
    /// while SUNDAY is 7 here.
    /// </summary>
    public enum DAY_OF_THE_WEEK
    {
        [Description("Poniedziałek")]
        MONDAY = 1,
        [Description("Wtorek")]
        TUESDAY = 2,
        [Description("Środa")]
        WEDNESDAY = 3,
        [Description("Czwartek")]
        THURSDAY = 4,
        [Description("Piątek")]
        FRIDAY = 5,
        [Description("Sobota")]
        SATURDAY = 6,
        [Description("Niedziela")]
        SUNDAY = 7,
    }
    }
}
