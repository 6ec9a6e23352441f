/*
 * Enumerations for the calendar model, each member labelled in Polish through a Description
 * attribute for display.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public enum CALENDAR_TYPE { [Description("Dzienny")]DAILY, [Description("Tygodniowy")]WEEKLY, [Description("Miesięczny")]MONTHLY, [Description("Roczny")]YEARLY }
    /// <summary>
    /// January is 1, so a month counter from 1 to 12 casts straight to a named month.
    /// </summary>
    public enum MONTH { [Description("Styczeń")]JANUARY = 1, [Description("Luty")]FEBRUARY, [Description("Marzec")]MARCH, [Description("Kwiecień")]APRIL, [Description("Maj")]MAY, [Description("Czerwiec")]JUNE, [Description("Lipiec")]JULY, [Description("Sierpień")]AUGUST, [Description("Wrzesień")]SEPTEMBER, [Description("Październik")]OCTOBER, [Description("Listopad")]NOVEMBER, [Description("Grudzień")]DECEMBER }

    public enum DAY_OF_THE_WEEK { [Description("Poniedziałek")]MONDAY, [Description("Wtorek")]TUESDAY, [Description("Środa")]WEDNESDAY, [Description("Czwartek")]THURSDAY, [Description("Piątek")]FRIDAY, [Description("Sobota")]SATURDAY, [Description("Niedziela")]SUNDAY }

    /// <summary>
    /// Typ pomiaru, używany w przypadku kalendarza zdarzeń do wybierania, którego sn chcemy wykorzystywać. 
    /// </summary>
    public enum COIL_MEASUREMENT_TYPE { [Description("SN1")]TWO, [Description("SN2")]THREE, [Description("Wysoki")]HIGH };

   
}
