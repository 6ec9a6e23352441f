/*
 * Resolves, for each TALMEREN event report, which configured module it came from and what the
 * event means. Both Handle overloads pass reports through FindEventSourceAndDescription, which
 * looks up a child of the configuration object by the report's Fun and special-cases module start
 * and fail codes. Other events get their text from the catalogue loaded in the constructor, and
 * descriptions containing a dash can get a matching track name appended.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Interpreters.Info;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Events.Interpreters.Base
{
    /// <summary>
    /// Fills Source and Description of TALMEREN reports from the view model's configuration object
    /// and an event catalogue read once at construction.
    /// </summary>
    public class TALMERENEventsInterpreter<T, V> : IEventInterpreterStrategy where T : MLGBase where V : MLGViewModel
    {
        /// <summary>
        /// Compared with Inf minus one, so a report Inf of 66 means module start and 67 means
        /// module fail.
        /// </summary>
        protected const int MODULE_START_INF = 65;
        protected const int MODULE_FAIL_INF = 66;

        protected const string MODULE_START_STRING = "Moduł uruchomiony";
        protected const string MODULE_FAIL_STRING = "Test";

        protected V _concreteViewModel;
        protected T _concreteConfObj;
        protected EventInfo[] _talmerenEventInfos;

        /// <summary>
        /// Throws ArgumentException unless vm is a V; the catalogue table is read here once and
        /// reused for every report.
        /// </summary>
        public TALMERENEventsInterpreter(MLGViewModel vm)
        {
            if (!(vm is V obj))
            {
                throw new ArgumentException("Invalid parent object for strategy!");
            }

            _concreteViewModel = obj;
            _concreteConfObj = _concreteViewModel.ConfObj as T;
            _talmerenEventInfos = IxvoNixDatabaseConnection.Read<EventInfo>("TALMEREN_MODULES_EVENTS").ToArray();
        }

        public IEnumerable<EventReport> Handle(IEnumerable<EventReport> incomingEvents)
        {
            // This is a lazy iterator, so reports are filled only as the result is enumerated.
            // Every element must be a TALMERENEventReport, or Cast throws when it reaches one.
            if (incomingEvents.Count() > 0)
            {
                foreach (TALMERENEventReport report in incomingEvents.Cast<TALMERENEventReport>())
                {
                    (report.Source, report.Description) = FindEventSourceAndDescription(report);

                    yield return report;
                }
            }
        }

        /// <summary>
        /// The report must be a TALMERENEventReport, since the as cast gives null for any other
        /// type and the assignment below then throws.
        /// </summary>
        public EventReport Handle(EventReport incomingReport)
        {
            TALMERENEventReport report = incomingReport as TALMERENEventReport;
            (report.Source, report.Description) = FindEventSourceAndDescription(report);

            return report;
        }

        protected virtual (string source, string description) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            ConfigurationObject address = _concreteConfObj.Children.FirstOrDefault(x => x.Address == report.Fun);
            int infCorrect = report.Inf - 1;

            // Start and fail events name the module itself when ModuleIdent equals the
            // configuration object's ID; otherwise they use the Fun-matched child's Description,
            // or the unknown-module text.
            if (infCorrect == MODULE_START_INF || infCorrect == MODULE_FAIL_INF)
            {
                string description = infCorrect == MODULE_START_INF ? MODULE_START_STRING : MODULE_FAIL_STRING;
                string source = _concreteConfObj.ID != report.ModuleIdent ? 
                    address?.Description ?? "Nieznany moduł" : 
                    GetConfObjString(_concreteConfObj);

                return (source, description);
            }
            else
            {
                // Other events use the matched child's Header or Name and the catalogue text, with
                // fixed fallbacks when either lookup misses.
                string source = address != null ? GetConfObjString(address) : "Nieznany moduł";

                string description = GetEventDescriptionFromDatabase(report) ?? "Nieznane zdarzenie";

                // Only descriptions containing a dash get a track suffix: a child implementing
                // IHasTracks is searched for a track whose Address minus one equals Code minus
                // one, and that track's name is appended after a dash.
                if (description.Contains("-"))
                {
                    IHasTracks sourceHasTracks = address as IHasTracks;
                    TrackBase track = sourceHasTracks?.GetTracks().FirstOrDefault(x => x.Address - 1 == report.Code - 1u);

                    if (track != null)
                    {
                        description += $" - {GetTrackString(track)}";
                    }
                }

                return (source, description);
            }
        }

        /// <summary>
        /// ModuleIdent 1 is looked up as catalogue module 0, and Inf is shifted down by one, so
        /// ModuleIdent 1 with Inf 10 matches the entry with ModuleId 0 and Inf 9; no match gives
        /// null.
        /// </summary>
        protected string GetEventDescriptionFromDatabase(TALMERENEventReport report)
        {
            return _talmerenEventInfos.FirstOrDefault(x => 
                x.ModuleId == (report.ModuleIdent == 1 ? 0 : report.ModuleIdent) && 
                x.Inf == report.Inf - 1)?.Description;
        }

        /// <summary>
        /// Prefers Header, then Name; returns null when both are empty, which can leave the source
        /// null.
        /// </summary>
        protected string GetConfObjString(ConfigurationObject obj)
        {
            if (!string.IsNullOrEmpty(obj.Header))
            {
                return obj.Header;
            }

            if (!string.IsNullOrEmpty(obj.Name))
            {
                return obj.Name;
            }

            return null;
        }

        /// <summary>
        /// Same fallback order as GetConfObjString, applied to a track.
        /// </summary>
        protected string GetTrackString(TrackBase track)
        {
            if (!string.IsNullOrEmpty(track.Header))
            {
                return track.Header;
            }

            if (!string.IsNullOrEmpty(track.Name))
            {
                return track.Name;
            }

            return null;
        }
    }
}
