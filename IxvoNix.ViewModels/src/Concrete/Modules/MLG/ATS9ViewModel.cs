/*
 * Presents a device configuration with logic-point, buffer and event observers and an IEC export
 * command, and handles buffers with the generic MLGBufferHandlerStrategy parameterized on this
 * type. When an MAI child with eight or more tracks is added, its fourth and eighth tracks are
 * allowed to control phase rotation. DisableAll does nothing here, either for this view model or
 * for its children.
 */
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Cases;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using IxvoNix.ViewModels.Constants;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.LogicPoints.Controllers;
using IxvoNix.ViewModels.LogicPoints.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    [Factory(UniqueConstantToken = MLG_TO_STRING)]
    public class ATS9ViewModel : LogicPointsMLGViewModel, IManagesLogicPoints, IManager, IManagesEvents, IManagesBuffers, IProvidesIECPoints
    {
        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }

        public LogicPointsController LogicPointsController { get; }
        public ILogicPointsObserver LogicPointsObserver { get; }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }
        
        public RelayCommand ExportToExcelCommand { get; }
        public ATS9ViewModel(IxvoNix.Core.ConfigurationObject representedObj) : base(representedObj)
        {
            ExportToExcelCommand = new RelayCommand(() => ExportToIECExcel());
            CaseViewModel = new AutomationCaseViewModel(this);

            LogicPointsController = new LogicPointsController(this, 0x100);
            LogicPointsObserver = new LogicPointsObserver(this);
            AddComponent(LogicPointsObserver);

            BuffersObserver = new BufferObserver(this, 2);
            BuffersObserver.Strategy = new Buffers.Strategies.Devices.Base.MLGBufferHandlerStrategy<ATS9ViewModel>();
            AddComponent(BuffersObserver);

            // The interpreter is assigned right after the controller is built, so the controller
            // has it before EventsObserver is created.
            EventsController = new TALMERENEventsController(this);
            EventsController.Interpreter = new Events.Interpreters.ATS9EventsInterpreter(this);
            EventsObserver = new Events.TALMERENEventsObserver(this);
            AddComponent(EventsObserver);
        }

        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            base.OnChildAdded(child);

            // Only MAI children are adjusted; all other children get just the base handling.
            if (child is MAIViewModel mv)
            {
                var cm = mv.ConfObj as MAI_Model;

                // The count guard keeps indexes 3 and 7 in range. An MAI model with fewer than
                // eight tracks keeps its existing settings.
                if (cm.Tracks.Count >= 8)
                {
                    cm.Tracks[3].CanControlPhaseRotation = true;
                    cm.Tracks[7].CanControlPhaseRotation = true;
                }
            }
        }

        /// <summary>
        /// Empty body: unlike the other view models in this namespace, it neither resets its own
        /// state nor forwards to children.
        /// </summary>
        public void DisableAll()
        {
            
        }
    }
}
