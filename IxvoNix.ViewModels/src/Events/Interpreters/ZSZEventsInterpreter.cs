/*
 * Turns TALMEREN event reports into a source label and a description for a ZSZ configuration.
 * Dispatch runs on the report's module ident: 0 goes to MWE, 10 goes to SOLVATIX or WSM depending
 * on Fun, 33 goes to a field or the ZSZ unit itself, and any other ident gets the unknown-module
 * text. Hardware sources look up a child model whose address equals Fun, then a track by Code. ZSZ
 * and field sources instead search the event-info table supplied at construction. Null-conditional
 * access keeps a missing model, track or field from throwing.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interpreters.Base;
using IxvoNix.ViewModels.Events.Interpreters.Info;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class ZSZEventsInterpreter : 
        TALMERENEventsInterpreter<ZSZ_MLG, ZSZViewModel>
    {
        private const byte SOURCE_CZAZSZ_VALUE = 240;
        private const byte SOURCE_FIELD_VALUE = 201;

        /// <summary>
        /// The event infos are materialized once into an array, so each description lookup scans a
        /// fixed set rather than re-enumerating the caller's sequence.
        /// </summary>
        public ZSZEventsInterpreter(MLGViewModel vm, IEnumerable<EventInfo> eventsInfos) : base(vm)
        {
            _talmerenEventInfos = eventsInfos.ToArray();
        }

        /// <summary>
        /// Idents are compared exactly. For example, ident 10 with Fun 40 reaches the SOLVATIX
        /// branch, while ident 10 with Fun 5 reaches WSM.
        /// </summary>
        protected override (string source, string description) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            switch (report.ModuleIdent)
            {
                case 0:
                    return GetDescriptionForMWEEvent(report);
                case 10:
                    return GetDescriptionForSOLVATIXOrWSMEvent(report);
                case 33:
                    return GetDescriptionForZSZOrFieldEvent(report);
                default:
                    return ("Nieznany moduł", "Nieznane zdarzenie");
            }
        }

        private (string source, string description) GetDescriptionForSOLVATIXOrWSMEvent(TALMERENEventReport report)
        {
            return IsSourceSOLVATIX(report)
                ? GetDescriptionForSOLVATIXEventReport(report)
                : GetDescriptionForWSMEventReport(report);
        }

        private static bool IsSourceSOLVATIX(TALMERENEventReport report)
        {
            // Within ident 10, Fun values of 39 and above are treated as SOLVATIX modules and lower
            // values as WSM modules.
            return report.ModuleIdent == 10 && report.Fun >= 39;
        }

        private (string source, string description) GetDescriptionForZSZOrFieldEvent(TALMERENEventReport report)
        {
            return IsSourceField(report)
                ? GetDescriptionForFieldEventReport(report)
                : GetDescriptionForZSZEventReport(report);
        }

        /// <summary>
        /// Fun 201 through 209 inclusive names one of nine field slots. Fun 201 is the first field,
        /// because the field lookup subtracts 201 to get the index.
        /// </summary>
        private static bool IsSourceField(TALMERENEventReport report)
        {
            return report.Fun >= 201 && report.Fun <= 209;
        }

        private (string source, string description) GetDescriptionForWSMEventReport(TALMERENEventReport report)
        {
            // A WSM module is chosen by address equal to Fun, and only the first match is used. If
            // nothing matches, model is null and so is the track lookup.
            var model = _concreteConfObj.FindChildrenOfType<WSM_Model>()
                .FirstOrDefault(m => m.Address == report.Fun);

            // Event codes are not WSM track addresses. Code 4 is first remapped to track 2 and
            // only then matched against the track addresses.
            var trackAddress = RemapWsmTrackAddress(report.Code);
            var module = model?.Tracks.FirstOrDefault(t => t.Address == trackAddress);

            var source = $"WSM {report.Fun} - {(model?.Header).PrintWithFallback(string.Empty, string.Empty)}";
            var description = (module?.Header).PrintWithFallback(module?.Name, string.Empty);
            return (source, description);
        }

        private (string source, string description) GetDescriptionForSOLVATIXEventReport(TALMERENEventReport report)
        {
            var model = _concreteConfObj.FindChildrenOfType<ZSZ_SOLVATIX_Model>()
                .FirstOrDefault(m => m.Address == report.Fun);
            var track = model?.Tracks.FirstOrDefault(t => t.Address == report.Code);

            // Concatenating " - " with a null header still yields " - ", so the value handed to
            // PrintWithFallback here is never null.
            var source = $"SOLVATIX {report.Fun}{(" - " + model?.Header).PrintWithFallback(string.Empty, string.Empty)}";
            var description = (track?.Header).PrintWithFallback(track?.Name, string.Empty);
            return (source, description);
        }

        private (string source, string description) GetDescriptionForMWEEvent(TALMERENEventReport report)
        {
            var model = _concreteConfObj.FindChildrenOfType<MWE_Model>()
                .FirstOrDefault(m => m.Address == report.Fun);
            // Unlike WSM, MWE tracks are matched directly by Code, without any remapping.
            var track = model?.Tracks.FirstOrDefault(t => t.Address == report.Code);

            var source = $"MWE {report.Fun}{(" - " + model?.Header).PrintWithFallback(string.Empty, string.Empty)}";
            var description = (track?.Header).PrintWithFallback(track?.Name, string.Empty);
            return (source, description);
        }

        private (string source, string description) GetDescriptionForZSZEventReport(TALMERENEventReport report)
        {
            // The ZSZ unit's label uses the header of the configuration object itself rather than
            // that of a child model.
            var source = "CZAZ-SZ" + (" - " + _concreteConfObj.Header).PrintWithFallback(string.Empty, string.Empty);
            var description = GetEventDescription(report);
            return (source, description);
        }

        private (string source, string description) GetDescriptionForFieldEventReport(TALMERENEventReport report)
        {
            // Fun 201 selects index 0. ElementAtOrDefault returns null when fewer fields exist;
            // for example, Fun 209 with only three fields gives null.
            var field = _concreteViewModel.Fields
                .ElementAtOrDefault(report.Fun - 201);

            var source = (field?.RepresentedField.Header).PrintWithFallback(field?.RepresentedField.Name, string.Empty);
            var description = GetEventDescription(report);
            return (source, description);
        }

        private string GetEventDescription(TALMERENEventReport report)
        {
            // An entry matches only when its ModuleId, Fun and Inf equal the report's ModuleIdent,
            // Fun and Code. The first match wins, so later duplicates are ignored, and no match
            // yields the unknown-event text.
            var eventInfo = _talmerenEventInfos
                .Where(evIn => evIn.ModuleId == report.ModuleIdent)
                .Where(evIn => evIn.Fun == report.Fun)
                .Where(evIn => evIn.Inf == report.Code)
                .FirstOrDefault();

            return eventInfo?.Description ?? "Nieznane zdarzenie";
        }

        /// <summary>
        /// Only codes 1, 4 and 7 are translated, to tracks 1, 2 and 3. Every other code passes
        /// through unchanged, cast to int; for example, code 2 stays 2.
        /// </summary>
        private int RemapWsmTrackAddress(uint code)
        {
            switch(code)
            {
                case 1:
                    return 1;
                case 4:
                    return 2;
                case 7:
                    return 3;
                default:
                    return (int)code;
            }
        }
    }
}
