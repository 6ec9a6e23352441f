/*
 * Adapts ATS3 event reports to the shared TALMEREN lookup by rewriting Fun, and in one case the
 * module ident, then delegating to the base class. Fun 7 becomes Fun 0 under ident 0x14. Fun 1
 * becomes the address of the first MAI child in the configuration, and any other Fun is shifted
 * down by one.
 */
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interpreters.Base;
using System.Linq;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class ATS3EventsInterpreter : TALMERENEventsInterpreter<ATS3_MLG, ATS3ViewModel>
    {
        public ATS3EventsInterpreter(MLGViewModel vm)
            : base(vm)
        {

        }

        protected override (string, string) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            var fun = report.Fun;
            var inf = report.Inf;
            var moduleIdent = report.ModuleIdent;
            if (report.Fun == 7)
            {
                moduleIdent = 0x14;
                fun = 0;
            }
            else if (report.Fun == 1)
            {
                // With no MAI child, Fun stays 1 and is passed on unchanged.
                var mai_device = _concreteConfObj.FindChildrenOfType<MAI_Model>().FirstOrDefault();
                if (mai_device != null)
                {
                    fun = mai_device.Address;
                }
            }
            else
            {
                // For example, Fun 3 is looked up as Fun 2 under the report's own ident.
                fun--;
            }
            var adaptedReport = new TALMERENEventReport(fun, inf, moduleIdent, report.OccuredTime)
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
