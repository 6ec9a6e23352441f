/*
 * Base for event filters: each subclass sets its defaults and narrows a sequence of event reports
 * in Apply.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Events.EventReports;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Events.Filters
{
    public abstract class EventsFilter : ObservableModel
    {
        public delegate void FilterPropertyChangedHandler(string propertyName, object[] values);

        public EventsFilter()
        {
            // The override runs before the derived constructor body, so it must not rely on state
            // that body sets.
            SetDefaultValues();
        }
        
        public abstract void SetDefaultValues();

        public abstract IEnumerable<EventReport> Apply(IEnumerable<EventReport> reportsCollection);
    }
}
