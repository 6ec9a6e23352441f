/*
 * Decodes AWZ event reports from the Inf byte alone, without calling the base TALMEREN lookup.
 * After one is subtracted, bit 7 sets the event type on the passed report, the low two bits pick a
 * category and bits 2 to 6 give an event number. Only category 1 consults the event info list; the
 * others build their text locally.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.AWZ;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interpreters.Base;
using System.Linq;

namespace IxvoNix.ViewModels.Events.Interpreters
{
    public class AWZEventsInterpreter : TALMERENEventsInterpreter<AWZ_MLG, AWZViewModel>
    {
        private int AWZ_DEVICE_ID = 0x33;

        private string AWZ_SOURCE = "AWZ";

        private string IO_SOURCE = "KARTA IO";

        private string UNKNOWN_EVENT = "Nieznane zdarzenie";
        public AWZEventsInterpreter(MLGViewModel vm)
            : base(vm)
        {

        }

        protected override (string, string) FindEventSourceAndDescription(TALMERENEventReport report)
        {
            var inf = report.Inf - 1;
            // Writes into the caller's report object, so its EventType changes as well.
            report.EventType = (inf & 0x80) > 0 ? EVENT_TYPE.END : EVENT_TYPE.START;
            var eventType = inf & 3;
            // Example: Inf 0x8A becomes 0x89, giving END, category 1 and event number 9 >> 2 = 2.
            var eventNumber = (inf & 0x7F) >> 2;
            var eventString = UNKNOWN_EVENT;
            if (eventType == 1)
            {
                // Matched on ident 0x33 and the event number; with no match, the unknown-event
                // text is returned.
                eventString = _talmerenEventInfos.FirstOrDefault(x => x.ModuleId == AWZ_DEVICE_ID && x.Inf == eventNumber)?.Description ?? UNKNOWN_EVENT;
                return (AWZ_SOURCE, eventString);
            }
            else if (eventType == 2 && (eventNumber > 0 && eventNumber < 32))
            {
                return (AWZ_SOURCE, $"Zmiana zaczepu {eventNumber} - {report.EventType.Description()}");
            }
            else if (eventType == 3)
            {
                if (eventNumber == 0)
                {
                    return (AWZ_SOURCE, "Karta wejść dodatkowych nieobecna");
                }
                return (IO_SOURCE, report.EventType == EVENT_TYPE.START ? $"Pobudzenie - Tor {eventNumber}" : $"Zanik pobudzenia - Tor {eventNumber}");
            }
            // Category 0, and category 2 with event number 0, end here.
            return (AWZ_SOURCE, UNKNOWN_EVENT);
        }
    }
}
