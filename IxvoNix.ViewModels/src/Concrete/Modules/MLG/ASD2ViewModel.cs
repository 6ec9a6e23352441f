/*
 * Presents an ASD2_MLG device configuration: two section view models, Modbus conversion targets
 * split by type, and buffer, logic-point and event observers. The constructor attaches the
 * observers as components, wraps Sections[0] and Sections[1], and builds the conversion arrays
 * once from the configuration. DisableAll zeroes the voltages held by both sections and then
 * passes down to each child that manages buffers.
 */
using IxvoNix.Core.ConcreteModels.MLG.ASD2;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Cases;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.Common;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ASD2;
using IxvoNix.ViewModels.Constants;
using IxvoNix.ViewModels.Constants.IndexMaps;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.LogicPoints.Controllers;
using IxvoNix.ViewModels.LogicPoints.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    [Factory(UniqueConstantToken = MLG_TO_STRING)]
    public class ASD2ViewModel : LogicPointsMLGViewModel, IManagesBuffers, IManager, IManagesLogicPoints, IManagesEvents, IProvidesIECPoints
    {
        private ushort maxEvents;
        public ushort MaxEvents { get => maxEvents; set => SetProperty(ref maxEvents, value); }

        private byte internalError;
        public byte InternalError { get => internalError; set => SetProperty(ref internalError, value); }


        private SectionViewModel sectionOne;
        public SectionViewModel SectionOne { get => sectionOne; set => SetProperty(ref sectionOne, value); }

        private SectionViewModel sectionTwo;
        public SectionViewModel SectionTwo { get => sectionTwo; set => SetProperty(ref sectionTwo, value); }

        private List<SectionViewModel> _sections;

        private readonly ASD2_MLG _concreteConfObj;

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public LogicPointsController LogicPointsController { get; }
        public ILogicPointsObserver LogicPointsObserver { get; }

        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }


        public RelayCommand ExportToExcelCommand { get; }

        public ModbusConversionTupleViewModel[] StaticConversionTupleViewModels { get; }
        public ModbusConversionTupleViewModel[] MeasurementConversionTupleViewModels { get; }

        public ASD2ViewModel([MLGKey] IxvoNix.Core.ConfigurationObject representedObj) : base(representedObj)
        {
            // Taken from the base ConfObj. The lines below dereference it, so the represented
            // object must be an ASD2_MLG.
            _concreteConfObj = ConfObj as ASD2_MLG;

            BuffersObserver = new BufferObserver(this, 4);
            BuffersObserver.Strategy = new Buffers.Strategies.MLG.ASDBufferHandlerStrategy();
            AddComponent(BuffersObserver);

            LogicPointsController = new LogicPointsController(this, 0x100);
            LogicPointsObserver = new LogicPointsObserver(this);
            AddComponent(LogicPointsObserver);

            EventsController = new TALMERENEventsController(this) { Interpreter = new Events.Interpreters.ASD2EventsInterpreter(this) };
            EventsObserver = new Events.TALMERENEventsObserver(this);
            this.AddComponent(EventsObserver);

            ExportToExcelCommand = new RelayCommand(() => ExportToIECExcel());

            CaseViewModel = new AutomationCaseViewModel(this);

            // Requires at least two sections in the configuration; only the first two get view
            // models.
            SectionOne = new SectionViewModel(_concreteConfObj.Sections[0]);
            SectionTwo = new SectionViewModel(_concreteConfObj.Sections[1]);

            // Targets are split by Type into a Static array and a Measurement array, and a target
            // of any other type lands in neither. ToArray takes a snapshot here, so targets added
            // to the configuration later do not appear.
            StaticConversionTupleViewModels = _concreteConfObj.ModbusConverterConfiguration.Targets.Where(t => t.Type == IxvoNix.Core.ConcreteModels.Enums.ModbusConversionType.Static).Select(t => new ModbusConversionTupleViewModel(t)).ToArray();
            MeasurementConversionTupleViewModels = _concreteConfObj.ModbusConverterConfiguration.Targets.Where(t => t.Type == IxvoNix.Core.ConcreteModels.Enums.ModbusConversionType.Measurement).Select(t => new ModbusConversionTupleViewModel(t)).ToArray();

            // Built after both sections exist. DisableAll indexes this list, so it keeps the two
            // view models created here even if SectionOne or SectionTwo is reassigned later.
            _sections = new List<SectionViewModel>() { SectionOne, SectionTwo };
        }


        public void DisableAll()
        {
            // The bound of 2 matches the two entries of _sections.
            for (var i = 0; i < 2; i++)
            {
                _sections[i].MainVoltage = 0;
                _sections[i].PositiveRessistorVoltage = 0;
                _sections[i].NegativeRessistorVoltage = 0;
                _sections[i].PosititveVoltage = 0;
                _sections[i].NegativeVoltage = 0;
            }

            // Sections are zeroed first, then each buffer-managing child resets itself.
            foreach (var mod in this.Children.OfType<IManagesBuffers>())
            {
                mod.DisableAll();
            }
        }
    }
}
