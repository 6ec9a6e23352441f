/*
 * Abstract base for event records that carry an occurrence time, a code, a source, a description
 * and an event type. It is marked for CSV export, with the timestamp placed first in the column
 * order and written to the millisecond.
 */
using IxvoNix.Core.DataIO.FileHandlers.CSV;
using System;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.Filters;

namespace IxvoNix.ViewModels.Events.EventReports
{
    [CSVSerializable("")]
    public abstract class EventReport
    {
        [CSVSerializable("", OrderNum = 0, Format = "yyyy-MM-dd HH:mm:ss,fff")]
        public DateTime OccuredTime { get; }
        [CSVSerializable("", OrderNum = 1)]
        public uint Code { get; set; }
        [CSVSerializable("", OrderNum = 2)]
        public string Source { get; set; }
        [CSVSerializable("", OrderNum = 3)]
        public string Description { get; set; }
        [CSVSerializable("", OrderNum = 4)]
        public EVENT_TYPE EventType { get; set; }

        /// <summary>
        /// OccuredTime has no setter, so it can be set only here or in the other constructor. This
        /// one stamps the current local time at the moment of construction.
        /// </summary>
        public EventReport()
        {
            OccuredTime = DateTime.Now;
        }

        public EventReport(DateTime occuredTime)
        {
            OccuredTime = occuredTime;
        }
    }
}
