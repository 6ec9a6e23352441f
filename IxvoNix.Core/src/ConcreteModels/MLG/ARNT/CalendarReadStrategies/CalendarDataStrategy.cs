using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarReadStrategies
{
    /// <summary>
    /// Reads, writes and translates the calendar of an ARN-T. The calendar takes the configuration
    /// pages from CALENDAR_START_PAGE (48) to PAGE_WITH_INDEXES (253), data in bytes 1 to 15 of
    /// each page:
    /// - pages 48 to 252 hold the entries, five to a page, three bytes each: bits 7-6 of the first
    ///   byte are the coil measurement type, its bits 5-0 and the second byte are the five-minute
    ///   spans (high part first), and the third byte is the target voltage above the offset, in
    ///   the units of CalendarEntry.TargetVoltage;
    /// - entries are kept in groups, by bank (0 to 5) or, for a yearly calendar, by month (0 to
    ///   11); each group starts on its own page, in time order, and ends with a 0xFF entry;
    /// - page 253 is the index: byte 1 + n holds the page of group n counted from page 48 plus
    ///   one, 0 (or a page outside the entry pages) for an empty group.
    /// </summary>
    public class CalendarDataStrategy
    {
        public const int CALENDAR_START_PAGE = 48;
        public const int PAGE_WITH_INDEXES = 253;

        private const int ENTRY_SIZE = 3;
        private const int ENTRIES_PER_PAGE = 5;
        private const int PAGE_LENGTH = 22;
        private const int NUMBER_OF_BANKS = 6;
        private const int NUMBER_OF_MONTHS = 12;
        private const byte END_MARKER = 0xFF;
        private const int MAX_COMMUNICATION_TRIES = 5;

        private readonly ARNT_MLG _owner;

        public CalendarDataStrategy(ARNT_MLG owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Number of pages that hold entries, the index page excluded.
        /// </summary>
        private static int EntryPagesCount => PAGE_WITH_INDEXES - CALENDAR_START_PAGE;

        /// <summary>
        /// Decodes the calendar pages, the first one being CALENDAR_START_PAGE, into the entries of
        /// the owner's calendar. The calendar type and offset must be set before.
        /// </summary>
        public void Translate(List<byte[]> pages)
        {
            if (pages == null)
                throw new ArgumentNullException(nameof(pages));

            ARNTCalendar calendar = _owner.Calendar;
            bool byMonths = calendar.CalendarType == CalendarEnums.CALENDAR_TYPE.YEARLY;
            int groupsCount = byMonths ? NUMBER_OF_MONTHS : NUMBER_OF_BANKS;
            int entryPages = Math.Min(EntryPagesCount, pages.Count);
            byte[] indexPage = pages.Count > EntryPagesCount ? pages[EntryPagesCount] : null;

            // First page of each group, -1 for an empty group.
            int[] starts = new int[groupsCount];
            for (int group = 0; group < groupsCount; group++)
            {
                int value = indexPage != null && indexPage.Length > group + 1 ? indexPage[group + 1] : 0;
                starts[group] = value >= 1 && value <= entryPages ? value - 1 : -1;
            }

            var entries = new List<CalendarEntry>();
            for (int group = 0; group < groupsCount; group++)
            {
                if (starts[group] < 0)
                    continue;

                // A group ends at its 0xFF entry, or at the first page of a group placed after it.
                int end = starts.Where(x => x > starts[group]).DefaultIfEmpty(entryPages).Min();
                bool ended = false;
                for (int page = starts[group]; page < end && !ended; page++)
                {
                    for (int slot = 0; slot < ENTRIES_PER_PAGE; slot++)
                    {
                        int offset = 1 + slot * ENTRY_SIZE;
                        if (pages[page].Length < offset + ENTRY_SIZE || pages[page][offset] == END_MARKER
                            || entries.Count >= ARNTCalendar.MAX_CALENDAR_ENTRIES)
                        {
                            ended = true;
                            break;
                        }

                        CalendarEntry entry = DecodeEntry(pages[page], offset, calendar.Offset);
                        if (byMonths)
                            entry.Month = (CalendarEnums.MONTH)group;
                        else
                            entry.Bank = group;
                        entries.Add(entry);
                    }
                }
            }

            calendar.Entries = new SafeObservableCollection<CalendarEntry>(entries);
        }

        /// <summary>
        /// Encodes the owner's calendar into the pages from CALENDAR_START_PAGE to
        /// PAGE_WITH_INDEXES. Each page starts as a copy of the basis page, so bytes outside 1 to
        /// 15 keep their values. Entries whose bank or month lies outside the groups are not
        /// written.
        /// </summary>
        public List<byte[]> Translate()
        {
            ARNTCalendar calendar = _owner.Calendar;
            bool byMonths = calendar.CalendarType == CalendarEnums.CALENDAR_TYPE.YEARLY;
            int groupsCount = byMonths ? NUMBER_OF_MONTHS : NUMBER_OF_BANKS;

            var pages = new List<byte[]>();
            for (int page = CALENDAR_START_PAGE; page <= PAGE_WITH_INDEXES; page++)
            {
                byte[] basisPage = _owner.Basis != null && _owner.Basis.Count > page ? _owner.Basis[page] : null;
                byte[] output = basisPage != null && basisPage.Length > ENTRY_SIZE * ENTRIES_PER_PAGE
                    ? (byte[])basisPage.Clone()
                    : new byte[PAGE_LENGTH];
                // Entry pages are cleared to 0xFF and the index page to 0.
                byte fill = page == PAGE_WITH_INDEXES ? (byte)0 : END_MARKER;
                for (int i = 1; i <= ENTRY_SIZE * ENTRIES_PER_PAGE; i++)
                    output[i] = fill;
                pages.Add(output);
            }

            byte[] indexPage = pages[EntryPagesCount];
            int currentPage = 0;
            for (int group = 0; group < groupsCount; group++)
            {
                List<CalendarEntry> groupEntries = calendar.Entries
                    .Where(x => (byMonths ? (int)x.Month : x.Bank) == group)
                    .OrderBy(x => x.TotalFiveMinutesSpans)
                    .ToList();
                if (groupEntries.Count == 0)
                    continue;

                // The entries and their 0xFF end entry need this many pages.
                int pagesNeeded = (groupEntries.Count + 1 + ENTRIES_PER_PAGE - 1) / ENTRIES_PER_PAGE;
                if (currentPage + pagesNeeded > EntryPagesCount)
                    throw new InvalidOperationException("The calendar entries do not fit in the calendar pages");

                indexPage[group + 1] = (byte)(currentPage + 1);
                for (int i = 0; i < groupEntries.Count; i++)
                {
                    byte[] page = pages[currentPage + i / ENTRIES_PER_PAGE];
                    EncodeEntry(groupEntries[i], page, 1 + (i % ENTRIES_PER_PAGE) * ENTRY_SIZE, calendar.Offset);
                }
                // The slot after the last entry is left at 0xFF and ends the group.
                currentPage += pagesNeeded;
            }

            return pages;
        }

        /// <summary>
        /// Reads the calendar pages from the device, from CALENDAR_START_PAGE to
        /// PAGE_WITH_INDEXES, and keeps them as the owner's basis. Throws when a page cannot be
        /// read.
        /// </summary>
        public async Task<List<byte[]>> ReadCalendar(CancellationToken ct, IProgressObserver observer = null)
        {
            var pages = new List<byte[]>();
            for (int page = CALENDAR_START_PAGE; page <= PAGE_WITH_INDEXES; page++)
            {
                ct.ThrowIfCancellationRequested();
                byte[] question = _owner.Connection.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, (byte)page, 0);
                byte[] frame = await _owner.Connection.ExchangeReadAsync(question, REQUEST_TYPE.READ, ct, MAX_COMMUNICATION_TRIES);
                if (frame == null)
                    throw new InvalidOperationException($"Calendar page {page} could not be read");

                byte[] data = frame.GetActualData(dataColumnIndex: 6, maximumBits: PAGE_LENGTH);
                if (_owner.Basis != null && _owner.Basis.Count > page)
                    _owner.Basis[page] = data;
                pages.Add(data);
                observer?.Increment(1);
            }
            return pages;
        }

        /// <summary>
        /// Writes the pages to the device, each tried up to three times. Every page is tried even
        /// after a failure; a confirmed page becomes the owner's basis. Returns false when any page
        /// was not confirmed.
        /// </summary>
        public async Task<bool> WriteCalendar(List<PageInfo> pages, CancellationToken ct)
        {
            bool success = true;
            foreach (PageInfo page in pages)
            {
                ct.ThrowIfCancellationRequested();
                byte[] order = _owner.Connection.CreateFrame(page.Data, ORDER_TYPE.CONFIGURATION, (byte)page.PageNum);
                bool confirmed = await _owner.Connection.ExchangeWriteAsync(order, TALMERENUtils.IsConfirmationFrame, ct, 3);
                if (confirmed && _owner.Basis != null && _owner.Basis.Count > page.PageNum)
                    _owner.Basis[page.PageNum] = page.Data;
                success &= confirmed;
            }
            return success;
        }

        private static CalendarEntry DecodeEntry(byte[] page, int offset, int calendarOffset)
        {
            return new CalendarEntry
            {
                CoilMeasurementType = (CalendarEnums.COIL_MEASUREMENT_TYPE)(page[offset] >> 6),
                TotalFiveMinutesSpans = (ushort)(((page[offset] & 0x3F) << 8) | page[offset + 1]),
                TargetVoltage = page[offset + 2] + calendarOffset * 10
            };
        }

        private static void EncodeEntry(CalendarEntry entry, byte[] page, int offset, int calendarOffset)
        {
            int spans = entry.TotalFiveMinutesSpans & 0x3FFF;
            page[offset] = (byte)((((int)entry.CoilMeasurementType & 0x03) << 6) | (spans >> 8));
            page[offset + 1] = (byte)(spans & 0xFF);
            page[offset + 2] = (byte)(entry.TargetVoltage - calendarOffset * 10).LimitToRange(0, byte.MaxValue);
        }
    }
}
