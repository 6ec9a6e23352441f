using System;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using IxvoNix.Core.Data;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Strategies.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Buffers;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Hardware;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Measurements;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules.TrackViewModels;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.SafetyModules;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Service;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Plc;
using IxvoNix.ViewModels.Recorders.Controllers;
using IxvoNix.ViewModels.Schematics.Concrete;
using IxvoNix.ViewModels.Schematics.Concrete.Nodes;
using IxvoNix.ViewModels.Schematics.Enums;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT
{
    /// <summary>
    /// View model of a CZAZ-NT device (CZAZNT_MLG): its embedded inputs and outputs, LEDs, switching
    /// devices, buffers, measurements, service data, safety and automation configuration, hardware
    /// rack, recorders and the PLC program transfer (IManagesPlc, through CZAZNTPlcController).
    /// </summary>
    public class CZAZNTViewModel : MLGViewModel, IManagesBuffers, IManagesPlc
    {
        private readonly CZAZNT_MLG _concreteConfObj;

        /// <summary>
        /// Embedded inputs (module 7), in the order of CZAZNT_MLG.EmbeddedIO.Inputs.
        /// </summary>
        public MWETrackViewModel[] InputTracks { get; }

        /// <summary>
        /// Embedded outputs (module 24), in the order of CZAZNT_MLG.EmbeddedIO.Outputs.
        /// </summary>
        public SOLVATIXTrackViewModel[] OutputTracks { get; }

        public CZAZNTLedViewModel[] Leds { get; }

        /// <summary>
        /// The switching devices of the field, in the order of their two-bit coupler states in the
        /// buffers: isolators 1-6, earthing switches 1-2, isolator-earthing switches 1-2, breaker.
        /// </summary>
        public ATSSchematicNode[] AvailableNodes { get; }

        public ConfigurationGroup[] ConfigurationGroups { get; }

        public ServiceDataContainer ServiceData { get; }

        public CZAZNTMeasurementsDisplayViewModel MeasurementsDisplayViewModel { get; }

        public CZAZNTBuffersDisplayViewModel BuffersDisplayViewModel { get; }

        public CZAZNTSchematicViewModel SchematicViewModel { get; }

        public SafetyModuleConfigurationViewModel SafetyModulesConfiguration { get; }

        public AutomationConfigurationViewModel AutomationConfiguration { get; }

        public CZAZNTHardwareConfiguratorViewModel HardwareConfigurator { get; }

        public CZAZNTRecorderController RecorderController { get; }

        public IPlcController PlcController { get; }

        public IBuffersObserver BuffersObserver { get; }

        /// <summary>
        /// True while the device link is open and the device is not offline.
        /// </summary>
        public bool IsConnected => ConfObj.Connection != null && ConfObj.Connection.Status && ConfObj.State != DEVICE_STATE.OFFLINE;

        /// <summary>
        /// Parameter: number of the analog module to initialise (1 or 2).
        /// </summary>
        public ParameterizedAsyncRelayCommand<int> InitializeAnalogModuleCommand { get; }

        public CZAZNTViewModel(ConfigurationObject representedObj) :
            base(representedObj)
        {
            _concreteConfObj = representedObj as CZAZNT_MLG ?? throw new ArgumentException("Represented object in CZAZNTViewModel must be of type CZAZNT_MLG");

            InputTracks = _concreteConfObj.EmbeddedIO.Inputs.Select(track => new MWETrackViewModel(track) { ParentViewModel = this }).ToArray();
            OutputTracks = _concreteConfObj.EmbeddedIO.Outputs.Select(CreateOutputTrackViewModel).ToArray();
            Leds = _concreteConfObj.Leds.Select(led => new CZAZNTLedViewModel(led)).ToArray();
            AvailableNodes = CreateNodes();
            ConfigurationGroups = Enum.GetValues(typeof(CONFIGURATION_GROUP)).Cast<CONFIGURATION_GROUP>()
                .Select((group, i) => new ConfigurationGroup(group, i == 0)).ToArray();

            ServiceData = new ServiceDataContainer();
            MeasurementsDisplayViewModel = new CZAZNTMeasurementsDisplayViewModel();
            // The tracks and nodes above must exist first: both of these read them when built.
            BuffersDisplayViewModel = new CZAZNTBuffersDisplayViewModel(this);
            SchematicViewModel = new CZAZNTSchematicViewModel(this);

            SafetyModulesConfiguration = new SafetyModuleConfigurationViewModel(this);
            AutomationConfiguration = new AutomationConfigurationViewModel(this);
            HardwareConfigurator = new CZAZNTHardwareConfiguratorViewModel(this);

            RecorderController = new CZAZNTRecorderController(this);
            PlcController = new CZAZNTPlcController(this);

            // No buffers observer, as in the first commit: the sources name no register areas for
            // the frames CZAZNTBufferHandlerStrategy reads, and an observer with no sectors reads
            // nothing, so its faults would put the device in ERROR.

            InitializeAnalogModuleCommand = new ParameterizedAsyncRelayCommand<int>(InitializeAnalogModule);
        }

        private SOLVATIXTrackViewModel CreateOutputTrackViewModel(SOLVATIXTrack track)
        {
            return track is LevelImpulseSOLVATIXTrack levelImpulse
                ? new LevelImpulseSOLVATIXTrackViewModel(levelImpulse) { ParentViewModel = this }
                : new SOLVATIXTrackViewModel(track) { ParentViewModel = this };
        }

        private static ATSSchematicNode[] CreateNodes()
        {
            ATSSchematicNode Node(string label, NODE_TYPE type) => new ATSSchematicNode(label) { Type = type, State = NODE_STATE.NONE, IsOpen = true };
            var isolators = Enumerable.Range(1, 6).Select(i => Node("Odłącznik " + i, NODE_TYPE.ISOLATOR));
            var earthSwitches = Enumerable.Range(1, 2).Select(i => Node("Uziemnik " + i, NODE_TYPE.EARTH_SWITCH));
            var isolatorEarthSwitches = Enumerable.Range(1, 2).Select(i => Node("Odłączniko-uziemnik " + i, NODE_TYPE.ISOLATOR_EARTH_SWITCH));
            var breaker = Node("Wyłącznik", NODE_TYPE.CIRCUIT_BREAKER);

            return isolators.Concat(earthSwitches).Concat(isolatorEarthSwitches).Append(breaker).ToArray();
        }

        /// <summary>
        /// Writes the 18 rack slots (two rows of nine, slot n above slot n + 9) back into the field
        /// parameters as the three connector rows CZAZNTHardwareConfiguratorViewModel reads: row 0
        /// holds the modules of slots 0-2 that take both rows (and whatever is in slot 0), row 1
        /// the single modules of slots 1-8, row 2 those of slots 10-17. A new array is assigned, so
        /// HardwareConfiguration raises its change.
        /// </summary>
        public void UpdateHardwareConfiguration(ModuleInfo[] modules)
        {
            if (modules == null) throw new ArgumentNullException(nameof(modules));

            var current = _concreteConfObj.FieldParameters.HardwareConfiguration;
            var rows = new[]
            {
                new HardwareConnectorConfiguration(current?.ElementAtOrDefault(0)?.Identificators.Length ?? 3),
                new HardwareConnectorConfiguration(current?.ElementAtOrDefault(1)?.Identificators.Length ?? 8),
                new HardwareConnectorConfiguration(current?.ElementAtOrDefault(2)?.Identificators.Length ?? 8)
            };

            for (int i = 0; i < 3 && i < rows[0].Identificators.Length && i < modules.Length; i++)
            {
                if (modules[i] != null && (modules[i].Places > 1 || i == 0))
                {
                    rows[0].Identificators[i] = modules[i].Identificator;
                }
            }

            for (int i = 0; i < 8 && i < rows[1].Identificators.Length && i + 1 < modules.Length; i++)
            {
                if (modules[i + 1] != null && modules[i + 1].Places <= 1)
                {
                    rows[1].Identificators[i] = modules[i + 1].Identificator;
                }
            }

            for (int i = 0; i < 8 && i < rows[2].Identificators.Length && i + 10 < modules.Length; i++)
            {
                if (modules[i + 10] != null && modules[i + 10].Places <= 1)
                {
                    rows[2].Identificators[i] = modules[i + 10].Identificator;
                }
            }

            _concreteConfObj.FieldParameters.HardwareConfiguration = rows;
        }

        /// <summary>
        /// The sources name no device order for the initialisation of an analog module, so after
        /// the checks the function is reported as not available.
        /// </summary>
        private async Task InitializeAnalogModule(int moduleNumber)
        {
            if (moduleNumber < 1 || moduleNumber > 2)
            {
                Reporter.StatusError(UserMessages.AnalogModuleInitializationFailed);
                return;
            }

            if (!await ConfObj.CanWrite())
            {
                return;
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, $"Initialisation of CZAZ-NT analog module {moduleNumber} has no device order");
            Reporter.StatusError(UserMessages.FeatureNotImplemented);
        }

        public void DisableAll()
        {
            foreach (var track in InputTracks)
            {
                track.BufferActive = false;
            }

            foreach (var track in OutputTracks)
            {
                track.BufferActive = false;
            }

            foreach (var module in Children.OfType<IManagesBuffers>())
            {
                module.DisableAll();
            }
        }
    }
}
