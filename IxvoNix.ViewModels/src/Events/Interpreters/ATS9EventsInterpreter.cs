/*
 * Copies each incoming ATS9 event report, replacing module identifier 21 (ATS9_FRONT_ID) with 20,
 * and passes the copy to the TALMEREN base lookup for its source and description. Reports with any
 * other identifier go through unchanged apart from being copied.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interpreters.Base;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class ATS9EventsInterpreter
        : TALMERENEventsInterpreter<ATS9_MLG, ATS9ViewModel>
    {
        private const int ATS9_DEVICE_ID = 25;
        private const int ATS9_FRONT_ID = 21;

        public ATS9EventsInterpreter(MLGViewModel vm) : base(vm) {
        }

        protected override (string source, string description) FindEventSourceAndDescription(TALMERENEventReport report)
        {   
            byte moduleIdent = report.ModuleIdent;
            if (report.ModuleIdent == ATS9_FRONT_ID)
            {
                moduleIdent = 20;
            }

            // A new report is built because the module identifier is a constructor argument. Code,
            // Description, EventType and Source are copied so the base lookup sees the same report
            // apart from the identifier.
            var newReport = new TALMERENEventReport(report.Fun, report.Inf, moduleIdent, report.OccuredTime)
            {
                Code = report.Code,
                Description = report.Description,
                EventType = report.EventType,
                Source = report.Source,
            };

            return base.FindEventSourceAndDescription(newReport);
        }
    }
}
