/*
 * Names PSN-3D events with the base TALMEREN lookup, keeping its description but replacing every
 * source with the fixed text PSN-3D.
 */
using IxvoNix.ViewModels.Events.Interpreters.Base;
using IxvoNix.Core.ConcreteModels.MLG.PSN_3D;
using IxvoNix.ViewModels.Concrete.Modules.MLG;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class PSN3DEventsInterpreter : TALMERENEventsInterpreter<PSN3D_MLG, PSN3DViewModel>
    {
        public PSN3DEventsInterpreter(MLGViewModel vm) : base(vm) { }

        protected override (string, string) FindEventSourceAndDescription(IxvoNix.ViewModels.Events.EventReports.TALMERENEventReport report)
        {
            // The base source is discarded.
            var (s, d) = base.FindEventSourceAndDescription(report);
            return ("PSN-3D", d);
        }
    }
}
