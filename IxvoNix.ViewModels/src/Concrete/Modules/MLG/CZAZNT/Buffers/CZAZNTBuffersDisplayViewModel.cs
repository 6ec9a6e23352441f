/*
 * Builds the buffer display state for a CZAZNT logic module from its parent view model. It holds
 * fixed power-supply and logic-module cards, an 18-slot array of cards for the modules on the
 * hardware connectors, a safety-module status list, and named bindings for counters, alarms and
 * control signals. The constructor fills every collection once and then listens to the
 * configuration object. A HardwareConfiguration change re-runs the slot mapping, and a SafetyInfos
 * change rebuilds the status list. The slot mapping reads connector identifiers, finds the child
 * module with the matching ID and address, and turns it into a ModuleBufferDisplay according to
 * its view-model type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MAN;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Modules;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Buffers
{
    public class CZAZNTBuffersDisplayViewModel : ViewModelBase
    {
        private readonly CZAZNTViewModel _parent;
        /// <summary>
        /// This is the length of FixedPointCounters, and NUMBER_OF_FLOATING_COUNTERS below is the
        /// length of FloatingPointCounters.
        /// </summary>
        public const int NUMBER_OF_FIXED_COUNTERS = 16;
        public const int NUMBER_OF_FLOATING_COUNTERS = 32;
        public SafetyModuleStatus[] SafetyModulesStatuses
        {
            get => safetyModulesStatuses;
            set => SetProperty(ref safetyModulesStatuses, value);
        }
        /// <summary>
        /// It starts as an empty array rather than null, so the first IsNewSafetyListDifferent call
        /// can read its Length.
        /// </summary>
        private SafetyModuleStatus[] safetyModulesStatuses = Array.Empty<SafetyModuleStatus>();
        /// <summary>
        /// The parent's ConfObj is cast once in the constructor; events from it and from its
        /// FieldParameters drive both refreshes.
        /// </summary>
        private readonly CZAZNT_MLG _parentConfObj;
        public NamedBinding<float>[] FloatingPointCounters { get; }
        public NamedBinding<ushort>[] FixedPointCounters { get; }
        public AutomationStatus[] AutomationPropertyStatuses { get; }
        /// <summary>
        /// WriteconfigToModulesArray fills these eighteen slots. Each wrapper object is kept and
        /// only its Prop is replaced, so anything holding a slot sees the new card through Prop.
        /// </summary>
        public PrimitiveTypeBindingHelper<ModuleBufferDisplay>[] Modules { get; }
        public NamedBinding<bool?>[] Alarms { get; }
        public NamedBinding<bool?>[] ControlSignals { get; }
        public ModuleBufferDisplay PowerSupply { get; }
        public ModuleBufferDisplay LogicModule { get; }
        public CZAZNT_OPERATING_MODE Mode
        {
            get => mode;
            set => SetProperty(ref mode, value);
        }
        public SETS CurrentSet
        {
            get => currentSet;
            set => SetProperty(ref currentSet, value);
        }
        public SET_TYPE CurrentSetType
        {
            get => currentSetType;
            set => SetProperty(ref currentSetType, value);
        }
        public float ProcessorTemperature
        {
            get => processorTemperature;
            set => SetProperty(ref processorTemperature, value);
        }
        public float InternalVoltageOne
        {
            get => internalVoltageOne;
            set => SetProperty(ref internalVoltageOne, value);
        }
        public float InternalVoltageTwo
        {
            get => internalVoltageTwo;
            set => SetProperty(ref internalVoltageTwo, value);
        }
        public float InternalVoltageThree
        {
            get => internalVoltageThree;
            set => SetProperty(ref internalVoltageThree, value);
        }
        public float InternalVoltageFour
        {
            get => internalVoltageFour;
            set => SetProperty(ref internalVoltageFour, value);
        }
        public float AverageArmSwitchTime
        {
            get => averageArmSwitchTime;
            set => SetProperty(ref averageArmSwitchTime, value);
        }
        public float EstimatedOpenSwitchTime
        {
            get => estimatedOpenSwitchTime;
            set => SetProperty(ref estimatedOpenSwitchTime, value);
        }
        public float EstimatedCloseSwitchTime
        {
            get => estimatedCloseSwitchTime;
            set => SetProperty(ref estimatedCloseSwitchTime, value);
        }
        public bool Malfunction
        {
            get => malfunction;
            set => SetProperty(ref malfunction, value);
        }
        public bool RecordersFillWarning
        {
            get => recordersFillWarning;
            set => SetProperty(ref recordersFillWarning, value);
        }
        public bool HardwareMalfunction
        {
            get => hardwareMalfunction;
            set => SetProperty(ref hardwareMalfunction, value);
        }
        public bool SafetyMalfunction
        {
            get => safetyMalfunction;
            set => SetProperty(ref safetyMalfunction, value);
        }
        private CZAZNT_OPERATING_MODE mode;
        private SETS currentSet;
        private SET_TYPE currentSetType;
        private float processorTemperature;
        private float internalVoltageOne;
        private float internalVoltageTwo;
        private float internalVoltageThree;
        private float internalVoltageFour;
        private float averageArmSwitchTime;
        private float estimatedOpenSwitchTime;
        private float estimatedCloseSwitchTime;
        private bool malfunction;
        private bool recordersFillWarning;
        private bool hardwareMalfunction;
        private bool safetyMalfunction;
        /// <summary>
        /// A null parent throws ArgumentNullException, and a ConfObj that is null or not CZAZNT_MLG
        /// throws ArgumentException. The order of steps matters: Modules must exist before
        /// WriteconfigToModulesArray, which resets and indexes it, and PowerSupply reads the
        /// parent's track lists at this point.
        /// </summary>
        public CZAZNTBuffersDisplayViewModel(CZAZNTViewModel viewModel) : base()
        {
            this._parent = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

            this._parentConfObj = viewModel.ConfObj as CZAZNT_MLG ?? throw new ArgumentException("Invalid confObj type or confObj null.");

            Modules = Enumerable.Range(0, 18).Select(_ => new PrimitiveTypeBindingHelper<ModuleBufferDisplay>(ModuleBufferDisplay.Empty)).ToArray();
            // Alarm labels are zero-based ("Alarm 0" to "Alarm 7"), while the counter labels below
            // start at 1.
            Alarms = Enumerable.Range(0, 8).Select((i) => new NamedBinding<bool?>($"Alarm {i}")).ToArray();
            FloatingPointCounters = Enumerable.Range(1, NUMBER_OF_FLOATING_COUNTERS).Select((i) => new NamedBinding<float>($"Licznik {i}")).ToArray();
            FixedPointCounters = Enumerable.Range(1, NUMBER_OF_FIXED_COUNTERS).Select((i) => new NamedBinding<ushort>($"Licznik {i}")).ToArray();

            PowerSupply = CreateBufferDisplayForPowerSupply();
            LogicModule = CreateBufferDisplayForLogicModule();
            // config must hold at least three connector entries; with fewer, this call and every
            // later refresh throw IndexOutOfRangeException.
            WriteconfigToModulesArray(this._parentConfObj.FieldParameters.HardwareConfiguration);

            CreateSafetyModulesStatusesCollection(this._parentConfObj.SafetyInfos);

            this._parentConfObj.FieldParameters.PropertyChanged += FieldParametersPropertyChanged;
            this._parentConfObj.PropertyChanged += ParentConfObj_PropertyChanged;

            // The statuses are read once from the database and sorted by Index, so their array
            // order follows Index rather than storage order.
            AutomationPropertyStatuses = IxvoNixDatabaseConnection.Read<AutomationStatus>("CZAZNT_AUTOMATION_STATUSES").OrderBy(x => x.Index).ToArray();
            // There are thirty-two bindings in a fixed order. Array position is their only index
            // here, so inserting or reordering entries changes which name a position carries.
            ControlSignals = new[] {
                new NamedBinding<bool?>("zOper"),
                new NamedBinding<bool?>("zRemont"),
                new NamedBinding<bool?>("weWwzClr"),
                new NamedBinding<bool?>("weBlzClr"),
                new NamedBinding<bool?>("spzPobSp"),
                new NamedBinding<bool?>("rn"),
                new NamedBinding<bool?>("awZas"),
                new NamedBinding<bool?>("unUsed1"),
                new NamedBinding<bool?>("cow1D"),
                new NamedBinding<bool?>("cow2D"),
                new NamedBinding<bool?>("coz2D"),
                new NamedBinding<bool?>("UP"),
                new NamedBinding<bool?>("GP"),
                new NamedBinding<bool?>("AW"),
                new NamedBinding<bool?>("AL"),
                new NamedBinding<bool?>("startSync"),
                new NamedBinding<bool?>("blkAsz"),
                new NamedBinding<bool?>("zalRemont"),
                new NamedBinding<bool?>("zalOper"),
                new NamedBinding<bool?>("zalOperLok"),
                new NamedBinding<bool?>("zalOperZdal"),
                new NamedBinding<bool?>("BLZ"),
                new NamedBinding<bool?>("wylAw"),
                new NamedBinding<bool?>("wylOper"),
                new NamedBinding<bool?>("wylOperLok"),
                new NamedBinding<bool?>("wylOperZdal"),
                new NamedBinding<bool?>("weZalOperZdal"),
                new NamedBinding<bool?>("weWylOperZdal"),
                new NamedBinding<bool?>("weZalRemont"),
                new NamedBinding<bool?>("weWylOperLok"),
                new NamedBinding<bool?>("weZalOperLok"),
                new NamedBinding<bool?>("unUsed2"),
            };
        }

        /// <summary>
        /// Only a SafetyInfos change triggers a rebuild; other property changes on the
        /// configuration object are ignored.
        /// </summary>
        private void ParentConfObj_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(CZAZNT_MLG.SafetyInfos))
            {
                CreateSafetyModulesStatusesCollection(_parentConfObj.SafetyInfos);
            }
        }

        /// <summary>
        /// The first entry of safetyInfos is always left out; for example, identifiers [A, B, C]
        /// give statuses for B and C. The array is replaced only when the identifier sequence
        /// differs, so an unchanged list keeps its existing status objects and the values already
        /// set on them.
        /// </summary>
        private void CreateSafetyModulesStatusesCollection(IReadOnlyList<SafetyModuleShortInfo> safetyInfos)
        {
            if(IsNewSafetyListDifferent(SafetyModulesStatuses, safetyInfos))
            {
                SafetyModulesStatuses = safetyInfos.Skip(1).Select(info => new SafetyModuleStatus(info)).ToArray();
            }
        }

        /// <summary>
        /// Status i is compared with info i + 1, matching the Skip(1) above, and any length
        /// mismatch counts as different. An empty safetyInfos gives Count - 1 = -1, which no Length
        /// equals, so the result is true and the list becomes empty.
        /// </summary>
        private bool IsNewSafetyListDifferent(SafetyModuleStatus[] safetyModulesStatuses, IReadOnlyList<SafetyModuleShortInfo> safetyInfos)
        {
            if (safetyModulesStatuses.Length != safetyInfos.Count - 1)
            {
                return true;
            }

            int refListIndex = 1;
            for (int i = 0; i < safetyModulesStatuses.Length; i++)
            {
                if (safetyModulesStatuses[i].Target.Identificator != safetyInfos[refListIndex].Identificator)
                {
                    return true;
                }

                refListIndex++;
            }

            return false;
        }

        /// <summary>
        /// The property name is matched as a literal string, so renaming HardwareConfiguration
        /// requires changing this text too.
        /// </summary>
        private void FieldParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HardwareConfiguration")
            {
                this.WriteconfigToModulesArray(_parentConfObj.FieldParameters.HardwareConfiguration);
            }
        }

        /// <summary>
        /// First clears every slot to the shared Empty card, then fills slots from three connector
        /// entries in order. config[0] gives up to 3 identifiers for slots 0-2, config[1] up to 8
        /// for slots 1-8, and config[2] up to 8 for slots 10-17. An identifier of 0 leaves its slot
        /// alone, and later entries never overwrite a slot an earlier one filled. A module that
        /// cannot be found becomes Empty.
        /// </summary>
        private void WriteconfigToModulesArray(HardwareConnectorConfiguration[] config)
        {
            int moduleID = 0;
            ModuleBaseViewModel module;

            foreach (var slot in this.Modules)
            {
                // This reset is needed because the two later loops skip any slot that is not
                // Empty. Without it, a stale card from the previous configuration would block its
                // slot.
                slot.Prop = ModuleBufferDisplay.Empty;
            }

            //Wypelnienie config[0]
            for (int i = 0; i < 3 && i < config[0].Identificators.Length; i++)
            {
                moduleID = config[0].Identificators[i];

                if (moduleID == 0)
                {
                    continue;
                }

                module = FindModuleForCurrentPosition(moduleID, i);
                var buffer = CreateBufferDisplayForConfObj(module) ?? ModuleBufferDisplay.Empty;
                this.Modules[i].Prop = buffer;
            }

            //Wypelnienie config[1]
            for (int i = 0; i < 8 && i < config[1].Identificators.Length; i++)
            {
                moduleID = config[1].Identificators[i];

                // The test compares references with the shared Empty instance. For example, if
                // config[0] put a module in slot 1, the first identifier of config[1] is skipped.
                if (moduleID == 0 || this.Modules[i + 1].Prop != ModuleBufferDisplay.Empty)
                {
                    continue;
                }

                module = FindModuleForCurrentPosition(moduleID, i + 1);
                this.Modules[i + 1].Prop = CreateBufferDisplayForConfObj(module) ?? ModuleBufferDisplay.Empty;
            }

            //Wypelnienie config[2]
            for (int i = 0; i < 8 && i < config[2].Identificators.Length; i++)
            {
                moduleID = config[2].Identificators[i];

                if (moduleID == 0 || this.Modules[i + 9 + 1].Prop != ModuleBufferDisplay.Empty)
                {
                    continue;
                }

                // The search position is i + 9 while the slot written is i + 10. For example, i =
                // 0 fills slot 10 with a module whose Address is 16.
                module = FindModuleForCurrentPosition(moduleID, i + 10 - 1);
                this.Modules[i + 9 + 1].Prop = CreateBufferDisplayForConfObj(module) ?? ModuleBufferDisplay.Empty;
            }
        }

        /// <summary>
        /// Returns null only for a null module. Otherwise the switch picks name, description and
        /// place count by view-model type: MAN takes 2 places and the MKM card carries no tracks.
        /// Any other type throws ArgumentException, which propagates out of
        /// WriteconfigToModulesArray and, on first build, out of the constructor.
        /// </summary>
        private ModuleBufferDisplay CreateBufferDisplayForConfObj(ModuleBaseViewModel module)
        {
            if (module is null)
            {
                return null;
            }

            return module switch
            {
                MANViewModel man => new ModuleBufferDisplay(man.ConfObj.ID, "MAN", GenerateManHeader(man), 2, TracksGroup.Create(man.Tracks)),
                CZAZNT_MVAViewModel _ => new ModuleBufferDisplay(module.ConfObj.ID, "MVA", "Moduł wejść typu VAMP", 1, TracksGroup.Create(((CZAZNT_MVAViewModel)module).Tracks)),
                CZAZNT_MWEViewModel _ => new ModuleBufferDisplay(module.ConfObj.ID, "MWE", "Moduł wejść", 1, TracksGroup.Create((module as CZAZNT_MWEViewModel).Tracks)),
                CZAZNT_SOLVATIXViewModel _ => new ModuleBufferDisplay(module.ConfObj.ID, "SOLVATIX", "Moduł wyjść", 1, TracksGroup.Create((module as CZAZNT_SOLVATIXViewModel).Tracks)),
                CZAZNT_MKMViewModel _ => new ModuleBufferDisplay(module.ConfObj.ID, "MKM", "Moduł komunikacyjny", 1, TracksGroup.Empty),
                CZAZNT_MAC_6ViewModel _ => new ModuleBufferDisplay(module.ConfObj.ID, "MAC", "Moduł wejść analogowych 4-20mA/ 0-10V", 1, TracksGroup.Create((module as CZAZNT_MAC_6ViewModel).Tracks)),
                CZAZNT_MAC_7ViewModel _ => new ModuleBufferDisplay(module.ConfObj.ID, "MAC", "Moduł wejść analogowych 4-20mA/ 0-10V", 1, TracksGroup.Create((module as CZAZNT_MAC_7ViewModel).Tracks)),
                _ => throw new ArgumentException("Invalid ConfigurationObject type.")
            };
        }

        private ModuleBufferDisplay CreateBufferDisplayForLogicModule()
        {
            // A fixed card with id 2, two places and no tracks.
            return new ModuleBufferDisplay(2, "MLG", "Moduł logiki", 2, TracksGroup.Empty);
        }

        /// <summary>
        /// A fixed card with id 1 and two groups, input tracks then output tracks, taken from the
        /// parent when this object is built.
        /// </summary>
        private ModuleBufferDisplay CreateBufferDisplayForPowerSupply()
        {
            return new ModuleBufferDisplay(1, "MPW", "Moduł zasilający", 2, TracksGroup.Create("WEJ", _parent.InputTracks), TracksGroup.Create("WYJ", _parent.OutputTracks));
        }

        /// <summary>
        /// Searches the parent's Children in order and returns the first module whose ID equals id
        /// and whose Address equals position + 7. For example, position 0 matches Address 7; null
        /// is returned when nothing matches.
        /// </summary>
        private ModuleBaseViewModel FindModuleForCurrentPosition(int id, int position)
        {
            foreach (var module in this._parent.Children)
            {
                if (module.ConfObj.ID == id && module.ConfObj.Address == position + 7)
                {
                    return module;
                }
            }

            return null;
        }

        private static string GenerateManHeader(MANViewModel manViewModel)
        {
            // ID 13 appends a suffix to the header; any other ID gives the base text alone.
            return "Moduł analogowy" + (manViewModel.ConfObj.ID == 13 ? " z przetwornikiem" : string.Empty);
        }
    }
}
