/*
 * Base for view models that keep a bounded, observable list of event reports and expose each user
 * action on it as a command. The constructor builds the collection and registers it with WPF
 * together with a shared lock, so background threads can change it while bindings read it. It then
 * binds each command to an abstract method, so derived classes supply all the behaviour. A derived
 * class may swap in a differently sized collection through the Events setter, which then needs its
 * own registration.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Filters;
using IxvoNix.ViewModels.Events.Interfaces;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Events.Controllers
{
    public abstract class EventsController : ObservableModel
    {
        /// <summary>
        /// Capacity handed to the collection the base constructor creates; derived classes can
        /// replace that collection with one of another size.
        /// </summary>
        protected const int DEFAULT_EVENTS_TO_KEEP_COUNT = 8192;

        private EventsObservableCollection<EventReport> events;
        private ushort numberOfEvents;
        private ushort numberOfEventsOnPort;

        private EventsFilter filter;
        private IEventInterpreterStrategy interpreter;

        /// <summary>
        /// WPF holds this object while it reads any collection registered here, so it must exist
        /// before the first registration.
        /// </summary>
        protected object _eventsCollectionLock;

        /// <summary>
        /// The setter raises change notification but does not register the new instance with WPF;
        /// callers follow it with EnableCollectionSynchronization, as the constructors do.
        /// </summary>
        public EventsObservableCollection<EventReport> Events { get => events; set => SetProperty(ref events, value); }

        /// <summary>
        /// Being ushort, both counts are bounded to 0..65535.
        /// </summary>
        public ushort NumberOfEvents { get => numberOfEvents; set => SetProperty(ref numberOfEvents, value); }
        public ushort NumberOfEventsOnPort { get => numberOfEventsOnPort; set => SetProperty(ref numberOfEventsOnPort, value); }

        public EventsFilter Filter { get => filter; set => SetProperty(ref filter, value); }
        public IEventInterpreterStrategy Interpreter { get => interpreter; set => SetProperty(ref interpreter, value); }

        public ParameterizedRelayCommand<bool> ToggleObservingEventsCommand { get; }
        public ParameterizedRelayCommand<int> FetchNumberOfEventsCommand { get; }
        public RelayCommand FetchAllEventsCommand { get; }
        public RelayCommand ResetEventsCountersCommand { get; }
        public RelayCommand ClearEventsCollectionCommand { get; }
        public RelayCommand ResetFiltersCommand { get; }
        public RelayCommand FilterEventsCommand { get; }
        public RelayCommand SaveEventsToFileCommand { get; }
        public AsyncRelayCommand ReadServiceCountersCommand { get; }
        public AsyncRelayCommand SaveServiceCountersCommand { get; }

        /// <summary>
        /// Runs before any derived constructor, so the commands only capture delegates here; the
        /// abstract methods they call reach the derived overrides when the commands execute.
        /// </summary>
        public EventsController()
        {
            // Must come before the registration below, which passes this lock to WPF.
            _eventsCollectionLock = new object();
            Events = new EventsObservableCollection<EventReport>(DEFAULT_EVENTS_TO_KEEP_COUNT);

            EnableCollectionSynchronization(Events);

            ToggleObservingEventsCommand = new ParameterizedRelayCommand<bool>(ToggleObservingEvents);
            FetchNumberOfEventsCommand = new ParameterizedRelayCommand<int>(FetchSpecifiedNumberOfEvents);
            FetchAllEventsCommand = new RelayCommand(FetchAllEvents);
            ResetEventsCountersCommand = new RelayCommand(ResetEventCounter);
            ClearEventsCollectionCommand = new RelayCommand(ClearEventsCollection);
            SaveEventsToFileCommand = new RelayCommand(SaveEventsToFile);

            ResetFiltersCommand = new RelayCommand(ResetFilters);
            FilterEventsCommand = new RelayCommand(FilterEvents);

            ReadServiceCountersCommand = new AsyncRelayCommand(ReadServiceCounters);
            SaveServiceCountersCommand = new AsyncRelayCommand(SaveServiceCounters);
        }

        /// <summary>
        /// Lets WPF bindings read the collection while background threads change it, under
        /// _eventsCollectionLock. A host without the WPF runtime shows no views, so there is
        /// nothing to register with and the collection is used as it is.
        /// </summary>
        protected void EnableCollectionSynchronization(System.Collections.IEnumerable collection)
        {
            try
            {
                // The runtime resolves the WPF assembly when it first prepares the helper for this
                // call, so a missing assembly surfaces as FileNotFoundException here, where it can
                // be caught.
                EnableWpfCollectionSynchronization(collection, _eventsCollectionLock);
            }
            catch (System.IO.FileNotFoundException)
            {
            }
        }

        /// <summary>
        /// Kept apart so the WPF assembly is loaded only when this runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void EnableWpfCollectionSynchronization(System.Collections.IEnumerable collection, object lockObject)
        {
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(collection, lockObject);
        }

        /// <summary>
        /// Public entry point for pushing new reports in from outside, unlike the protected command
        /// handlers.
        /// </summary>
        public abstract void AddEventsReports(System.Collections.Generic.IEnumerable<EventReport> reports);
        /// <summary>
        /// Receives the command's bool parameter: true to start observing, false to stop.
        /// </summary>
        protected abstract void ToggleObservingEvents(bool obj);

        protected abstract void FetchSpecifiedNumberOfEvents(int count);
        protected abstract void FetchAllEvents();
        protected abstract void ClearEventsCollection();

        protected abstract void SaveEventsToFile();

        protected abstract void ResetEventCounter();
        protected abstract void ResetFilters();
        protected abstract void FilterEvents();
        protected abstract Task SaveServiceCounters();
        protected abstract Task ReadServiceCounters();
    }
}
