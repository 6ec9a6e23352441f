/*
 * Turns event reports from signalization modules into a source and description pair for display.
 * Single-processor configurations with function code 6 are resolved against the configuration's
 * track list, and every other report goes to the base interpreter.
 */
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interpreters.Base;
using System;
using System.Linq;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class SignalizationEventsInterpreter : TALMERENEventsInterpreter<MLGBase, MLGViewModel>
    {
        private const int MAX_MODULE_ADDRESS = 128;

        public SignalizationEventsInterpreter(MLGViewModel vm):base(vm)
        {
            // Only SC16 and SC64 view models are accepted, so any other device fails at
            // construction rather than while interpreting events.
            if (!(_concreteViewModel is SC16ViewModel) && !(_concreteViewModel is SC64ViewModel))
            {
                throw new ArgumentException("Can not use signalization events strategy with other devices");
            }
        }

        protected override (string source, string description) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            if (_concreteConfObj.IsSingleProcessor && report.Fun == 6)
            {
                // Track addresses are one greater than Inf, so Inf 0 matches the track with
                // Address 1.
                var track = (_concreteConfObj as IHasTracks).GetTracks().FirstOrDefault(x => x.Address == report.Inf + 1);
                // If no track matches, the description is empty while the source still names the
                // configuration object.
                return (GetConfObjString(_concreteConfObj), track != null ? GetTrackString(track) : string.Empty);
            }
            else
                return base.FindEventSourceAndDescription(report);
        }
    }
}
