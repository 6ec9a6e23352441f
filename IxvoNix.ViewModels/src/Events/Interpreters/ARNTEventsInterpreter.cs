/*
 * Resolves the source and description of an ARNT event report for display. Device-level reports
 * get the source "ARNT" and whatever GetEventDescriptionFromDatabase returns. Every other report
 * is copied, with the front-panel ident swapped, and handed to the base TALMEREN lookup.
 */
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interpreters.Base;
using IxvoNix.ViewModels.Events.Interpreters.Info;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    /// <summary>
    /// Interprets ARNT reports by remapping the front-panel module to ident 0x14 before the shared
    /// TALMEREN lookup; device-level reports bypass that lookup.
    /// </summary>
    public class ARNTEventsInterpreter : TALMERENEventsInterpreter<ARNT_MLG, ARNTViewModel>
    {
        /// <summary>
        /// Compared against report.ModuleIdent; a matching report is looked up under ident 0x14
        /// instead.
        /// </summary>
        private int ARNT_FRONT_MODULE_ID = 0x17;

        private int ARNT_DEVICE_ID = 0x1F;

        public ARNTEventsInterpreter(MLGViewModel vm)
            : base(vm)
        {
        }

        protected override (string, string) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            var moduleIdent = report.ModuleIdent;
            if (report.ModuleIdent == ARNT_FRONT_MODULE_ID)
            {
                moduleIdent = 0x14;
            }
            else if (report.ModuleIdent == ARNT_DEVICE_ID)
            {
                // Returns before the base lookup, so reports with this ident are always attributed
                // to "ARNT".
                var description = GetEventDescriptionFromDatabase(report);
                return ("ARNT", description);
            }
            // A new report is built instead of editing the argument, so the caller's report keeps
            // its original ident; the other four fields are copied unchanged.
            TALMERENEventReport adaptedReport = new TALMERENEventReport(report.Fun, report.Inf, moduleIdent, report.OccuredTime)
            {
                Code = report.Code,
                Description = report.Description,
                EventType = report.EventType,
                Source = report.Source
            };
            return base.FindEventSourceAndDescription(adaptedReport);
        }
    }
}
