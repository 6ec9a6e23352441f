/*
 * Builds the MPW module view model. The constructor creates event, logic-point and buffer
 * components and registers the observers with AddComponent. It then splits the configuration's
 * logic point definitions into six named groups. RefreshStates later walks those groups and copies
 * each child device's state bits onto the matching points, but only while RefreshAllStates is set.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.MPW;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Devices;
using IxvoNix.ViewModels.Cases;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Interpreters;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.LogicPoints.Controllers;
using IxvoNix.ViewModels.LogicPoints.Interfaces;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.MPW
{
    public class MPW_MLGViewModel : LogicPointsMLGViewModel, IManagesBuffers, IManagesEvents, IManagesLogicPoints, IProvidesIECPoints
    {
        private MPW_MLG _concreteConfObj;

        public BindingGroup[] LogicPointsBindings { get; }

        public bool RefreshAllStates { get; set; }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }

        public LogicPointsController LogicPointsController { get; }
        public ILogicPointsObserver LogicPointsObserver { get; }

        public RelayCommand ExportToExcelCommand { get; }

        public MPW_MLGViewModel(ConfigurationObject representedObj)
            : base(representedObj)
        {
            
            // The rest of the constructor reads LogicPointDefinitions from this cast, so
            // representedObj is expected to be an MPW_MLG.
            _concreteConfObj = representedObj as MPW_MLG;

            // The events interpreter is assigned right after the controller is created, before the
            // observer is built and registered.
            EventsController = new TALMERENEventsController(this);
            EventsController.Interpreter = new MPWEventsInterpreter(this);
            EventsObserver = new TALMERENEventsObserver(this);
            AddComponent<IEventsObserver>(EventsObserver);

            LogicPointsController = new LogicPointsController(this, 256);
            LogicPointsObserver = new LogicPointsObserver(this);
            AddComponent<ILogicPointsObserver>(LogicPointsObserver);

            BuffersObserver = new BufferObserver(this, 0);
            BuffersObserver.Strategy = new MPWBufferHandlerStrategy();
            AddComponent<IBuffersObserver>(BuffersObserver);

            ExportToExcelCommand = new RelayCommand(this.ExportToIECExcel);

            CaseViewModel = new AutomationCaseViewModel(this, false);

            var allPoints = _concreteConfObj.LogicPointDefinitions;
            // Each group puts its higher-index range first, then a low-index range. For example,
            // the first group lists the points from TakeRange(38, 46) before those from
            // TakeRange(0, 5). The second group runs from index 72 to the end of the list.
            LogicPointsBindings = new BindingGroup[]
            {
                new BindingGroup("Układ SZR", allPoints.TakeRange(38, 46).Concat(allPoints.TakeRange(0, 5))),
                new BindingGroup("Pozostałe", allPoints.TakeRange(72, allPoints.Count)),
                new BindingGroup("AC Gwarantowane", allPoints.TakeRange(55, 59).Concat(allPoints.TakeRange(6, 13))),
                new BindingGroup("DC 24/48V", allPoints.TakeRange(60, 63).Concat(allPoints.TakeRange(14, 21))),
                new BindingGroup("DC 220V Sekcja 1", allPoints.TakeRange(47, 54).Concat(allPoints.TakeRange(22, 29))),
                new BindingGroup("DC 220V Sekcja 2", allPoints.TakeRange(64, 71).Concat(allPoints.TakeRange(30, 37)))
            };
        }

        public void RefreshStates()
        {
            // When RefreshAllStates is false the call does nothing, so point track states keep
            // their last values.
            if (RefreshAllStates)
            {
                var deviceViewModels = Children.OfType<IManagesTracks>().ToArray();
                // The points are flattened once, outside the device loop. Every device then
                // searches the same list by address.
                var lps = LogicPointsBindings.SelectMany(x => x.Points).ToList();

                foreach(var dvm in deviceViewModels)
                {
                    var address = dvm.GetAddress();
                    var deviceStates = dvm.GetStates();

                    // Several points can share one device address. Each is updated from its own
                    // bit position in that device's states.
                    foreach (var lp in lps.Where(x => x.LogicPoint.Address == address))
                    {
                        // Bitpos is treated as 1-based: Bitpos 3 reads element 2. A Bitpos past
                        // the end of the states, or a Bitpos of 0, gives the default, which ??
                        // turns into false.
                        lp.TrackState = deviceStates.ElementAtOrDefault(lp.LogicPoint.Bitpos - 1) ?? false;
                    }
                }
            }
        }

        public void DisableAll()
        {
        }
    }
}
