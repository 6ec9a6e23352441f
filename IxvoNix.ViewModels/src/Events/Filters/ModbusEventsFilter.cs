/*
 * Modbus filter that returns the incoming report collection unchanged and has no defaults to
 * reset.
 */
using System.Collections.Generic;
using IxvoNix.ViewModels.Events.EventReports;

namespace IxvoNix.ViewModels.Events.Filters
{
    public class ModbusEventsFilter : EventsFilter
    {
        public override IEnumerable<EventReport> Apply(
            IEnumerable<EventReport> reportsCollection)
        {
            return reportsCollection;
        }

        public override void SetDefaultValues()
        {
            
        }
    }
}
