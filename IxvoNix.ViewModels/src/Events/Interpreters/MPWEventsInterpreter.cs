/*
 * Adapts the TALMEREN event lookup to MPW devices by adjusting the module identifier before
 * delegating. Reports from the front module are treated as module 0x14, reports from the device
 * itself get a fixed source and a database description, and all others reach the base unchanged.
 */
using IxvoNix.ViewModels.Events.Interpreters.Base;
using IxvoNix.Core.ConcreteModels.MLG.MPW;
using IxvoNix.ViewModels.Concrete.Modules.MLG.MPW;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.EventReports;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class MPWEventsInterpreter : TALMERENEventsInterpreter<MPW_MLG, MPW_MLGViewModel>
    {
        int MPW_FRONT_MODULE_ID = 0x2A;
        int MPW_DEVICE_ID = 0x32;
        public MPWEventsInterpreter(MLGViewModel vm) : base(vm) { }

        protected override (string, string) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            byte moduleId = report.ModuleIdent;
            if (report.ModuleIdent == MPW_FRONT_MODULE_ID)
                moduleId = 0x14;
            else if (report.ModuleIdent == MPW_DEVICE_ID)
            {
                var event_description = GetEventDescriptionFromDatabase(report);
                return ("Koncentrator MPW", event_description);
            }

            // A copy carries the substituted module id, so the incoming report's ModuleIdent stays
            // as it was.
            var newReport = new TALMERENEventReport(report.Fun, report.Inf, moduleId, report.OccuredTime)
            {
                Code = report.Code,
                Description = report.Description,
                EventType = report.EventType,
                Source = report.Source
            };
            return base.FindEventSourceAndDescription(newReport);
        }
    }
}
