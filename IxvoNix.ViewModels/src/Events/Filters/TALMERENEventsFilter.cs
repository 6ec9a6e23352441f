/*
 * Filters TALMEREN event reports by an optional date window, comma-separated lists of fun, inf and
 * module ident bytes, comma-separated source names and an event type. Each setting is a notifying
 * property, and Apply chains one Where clause for each criterion that is set, leaving the rest
 * unfiltered. The list parsers share one field for their parse result, and an empty or unparsable
 * list disables its criterion.
 */
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.EventReports;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Events.Filters
{
    public class TALMERENEventsFilter : EventsFilter
    {
        private bool filterByDate;
        private DateTime dateFrom;
        private DateTime dateTo;
        private string fun;
        private string inf;
        private EVENT_TYPE eventType;
        private string moduleIdent;
        private string sourceName;

        public bool FilterByDate
        {
            get => filterByDate;
            set => SetProperty(ref filterByDate, value);
        }

        public DateTime DateFrom
        {
            get => dateFrom;
            set => SetProperty(ref dateFrom, value);
        }

        public DateTime DateTo
        {
            get => dateTo;
            set => SetProperty(ref dateTo, value);
        }

        public string Fun
        {
            get => fun;
            set => SetProperty(ref fun, value);
        }

        public string Inf
        {
            get => inf;
            set => SetProperty(ref inf, value);
        }

        public EVENT_TYPE EventType
        {
            get => eventType;
            set => SetProperty(ref eventType, value);
        }

        public string ModuleIdent
        {
            get => moduleIdent;
            set => SetProperty(ref moduleIdent, value);
        }

        public string SourceName
        {
            get => sourceName;
            set => SetProperty(ref sourceName, value);
        }

        /// <summary>
        /// Split treats each of these strings as a delimiter and drops empty pieces, so "1,,2"
        /// gives two parts.
        /// </summary>
        readonly string[] allowedSeparators = new string[] { ",", " ,", ", " };

        public TALMERENEventsFilter()
        {
        }

        public override IEnumerable<EventReport> Apply(IEnumerable<EventReport> reportsCollection)
        {
            // Every report must be a TALMERENEventReport, or Cast throws during enumeration. The
            // result is a lazy query, so DateFrom and DateTo are read when it is enumerated.
            IEnumerable<TALMERENEventReport> talmerenReports = reportsCollection.Cast<TALMERENEventReport>();

            // Both bounds are exclusive: a report at exactly DateFrom or DateTo is dropped.
            if (filterByDate)
            {
                talmerenReports = talmerenReports.Where(x => x.OccuredTime > DateFrom && x.OccuredTime < DateTo);
            }

            // GetFuns runs lazily; Count enumerates it once to test for entries, and each report's
            // Any check parses the list again. No parsable byte means no fun criterion.
            IEnumerable<byte> funs = GetFuns(Fun);
            if (funs.Count() > 0)
            {
                talmerenReports = talmerenReports.Where(x => funs.Any(z => z == x.Fun));
            }

            IEnumerable<byte> infs = GetCodes(Inf);
            if (infs.Count() > 0)
            {
                talmerenReports = talmerenReports.Where(x => infs.Any(z => z == x.Inf));
            }

            IEnumerable<byte> idents = GetIdents(ModuleIdent);
            if (idents.Count() > 0)
            {
                talmerenReports = talmerenReports.Where(x => idents.Any(z => z == x.ModuleIdent));
            }

            IEnumerable<string> sources = GetSources(SourceName);
            if (sources.Count() > 0)
            {
                talmerenReports = talmerenReports.Where(x => sources.Any(z => z == x.Source));
            }

            // Only enum values above zero narrow by type; any other value matches every report.
            if (EventType > 0)
            {
                talmerenReports = talmerenReports.Where(x => x.EventType == EventType);
            }

            return talmerenReports;
        }

        /// <summary>
        /// Called from the base constructor, so every text criterion starts empty and the date
        /// window spans the last 365 days while date filtering stays off.
        /// </summary>
        public override void SetDefaultValues()
        {
            FilterByDate = false;
            DateFrom = DateTime.Now - TimeSpan.FromDays(365);
            DateTo = DateTime.Now;
            Fun = string.Empty;
            Inf = string.Empty;
            ModuleIdent = string.Empty;
            SourceName = string.Empty;

            EventType = EVENT_TYPE.ANY;
        }


        /// <summary>
        /// Receives each TryParse result for the three byte parsers; every yield hands back its
        /// current value.
        /// </summary>
        private byte value;
        /// <summary>
        /// Trims, splits on the separators and yields each part that parses as a byte, so "1,x,300"
        /// yields only 1, since 300 exceeds a byte. Trim throws on a null string once enumeration
        /// starts.
        /// </summary>
        private IEnumerable<byte> GetFuns(string funs)
        {
            string[] parts = funs.Trim().Split(allowedSeparators, StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                if (byte.TryParse(part, out value))
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Same parsing as GetFuns, applied to the Inf text.
        /// </summary>
        private IEnumerable<byte> GetCodes(string codes)
        {
            string[] parts = codes.Trim().Split(allowedSeparators, StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                if (byte.TryParse(part, out value))
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Same parsing again, for the ModuleIdent text.
        /// </summary>
        private IEnumerable<byte> GetIdents(string idents)
        {
            string[] parts = idents.Trim().Split(allowedSeparators, StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                if (byte.TryParse(part, out value))
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Yields the split parts unparsed; Apply compares them to Source with ==, an exact,
        /// case-sensitive match.
        /// </summary>
        private IEnumerable<string> GetSources(string sources)
        {
            string[] parts = sources.Trim().Split(allowedSeparators, StringSplitOptions.RemoveEmptyEntries);

            foreach (string part in parts)
            {
                yield return part;
            }
        }
    }
}
