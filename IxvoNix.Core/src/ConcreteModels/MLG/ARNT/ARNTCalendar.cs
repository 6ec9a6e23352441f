/*
 * Holds one device's calendar settings as bindable properties: the type to write, the type last
 * read, a voltage offset and an observable list of entries. Every setter goes through SetProperty,
 * so replacing Entries as a whole raises a change for the collection itself rather than for single
 * items.
 */
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public class ARNTCalendar : ObservableModel
    {
        public const int MAX_CALENDAR_ENTRIES = 900;

        CalendarEnums.CALENDAR_TYPE calendarType;
        public CalendarEnums.CALENDAR_TYPE CalendarType { get => calendarType; set => SetProperty(ref calendarType, value); }
        CalendarEnums.CALENDAR_TYPE fetchedCalendarType;
        public CalendarEnums.CALENDAR_TYPE FetchedCalendarType { get => fetchedCalendarType; set => SetProperty(ref fetchedCalendarType, value); }
        int offset;
        public int Offset { get => offset; set => SetProperty(ref offset, value); }
        SafeObservableCollection<CalendarEntry> entries;
        public SafeObservableCollection<CalendarEntry> Entries { get => entries; set => SetProperty(ref entries, value); }

        /// <summary>
        /// Starts with an empty entry list, the DAILY type and offset 0; FetchedCalendarType keeps
        /// its default until a read assigns it.
        /// </summary>
        public ARNTCalendar()
        {
            Entries = new SafeObservableCollection<CalendarEntry>();
            CalendarType = CalendarEnums.CALENDAR_TYPE.DAILY;
            Offset = 0;
        }


    }
    
}
