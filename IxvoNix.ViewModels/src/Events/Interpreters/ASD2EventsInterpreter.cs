/*
 * Resolves the source and description for ASD-2 event reports. Ground-fault reports, meaning the
 * device ident with Fun at or above 0xC8, are described locally with a computed relay number. All
 * other reports are copied, with the front-panel ident remapped to 0x14, and passed to the base
 * TALMEREN lookup.
 */
using IxvoNix.Core.ConcreteModels.MLG.ASD2;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interpreters.Base;
using IxvoNix.ViewModels.Events.Interpreters.Info;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class ASD2EventsInterpreter : TALMERENEventsInterpreter<ASD2_MLG, ASD2ViewModel>
    {
        private int ASD_FRONT_MODULE_ID = 0x16;

        private int ASD_DEVICE_ID = 0x1D;

        /// <summary>
        /// First Fun value of the ground-fault range; each Fun step above it covers a block of
        /// eight relays.
        /// </summary>
        private int ASD_GROUND_FUN_START = 0xC8;
        public ASD2EventsInterpreter(MLGViewModel vm)
           : base(vm)
        {

        }

        protected override (string, string) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            var moduleIdent = report.ModuleIdent;
            if (report.ModuleIdent == ASD_FRONT_MODULE_ID)
            {
                moduleIdent = 0x14;
            }
            else if (report.ModuleIdent == ASD_DEVICE_ID && report.Fun >= ASD_GROUND_FUN_START)
            {
                // Inf picks the relay within a block of eight, e.g. Fun 0xC9 with Inf 3 gives 8 *
                // 1 + 3 = 11.
                var relayNo = 8 * (report.Fun - ASD_GROUND_FUN_START) + report.Inf;
                var startEndText = report.EventType == EVENT_TYPE.START ? "Początek" : "Koniec";
                var description = $"Doziemienie Up / Al w odwodzie nr {relayNo} - {startEndText}";
                return ("ASD-2", description);
            }
            // Device-ident reports with Fun below 0xC8 also reach this point, keeping their own
            // ident.
            var adaptedReport = new TALMERENEventReport(report.Fun, report.Inf, moduleIdent, report.OccuredTime)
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
