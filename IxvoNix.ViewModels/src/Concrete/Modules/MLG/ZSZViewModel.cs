/*
 * View model for a ZSZ_MLG configuration object. The constructor runs in a fixed order: it wraps
 * the configuration's fields, builds three measurement sections and wires events using definitions
 * read from the database. It then sets up buffer, logic point and recorder handling, the schematic
 * and case view models, a fixed module-state list, supported module types and WSM track view
 * models, and finally the commands. OnChildAdded later assigns a buffer offset and page to each
 * virtual child module according to its buffer strategy type. DisableAll pushes zeroed buffers
 * into the sections and then into every child that manages buffers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Buffers.Strategies.Modules;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ;
using IxvoNix.ViewModels.Concrete.Modules.MLG.ZSZ.Modules;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Concrete.Modules.WSM;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Interpreters;
using IxvoNix.ViewModels.Events.Interpreters.Info;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.LogicPoints.Controllers;
using IxvoNix.ViewModels.LogicPoints.Interfaces;
using IxvoNix.ViewModels.LogicPoints.Observers;
using IxvoNix.ViewModels.Misc;
using IxvoNix.ViewModels.Recorders.Controllers;
using IxvoNix.ViewModels.Recorders.Interfaces;

using Common.Library;


namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    public class ZSZViewModel : LogicPointsMLGViewModel, IManagesBuffers, IManager, IManagesLogicPoints, IManagesEvents, IManagesRecorders
    {
        #region Fields

        private List<FieldViewModel> fields;
        private List<FieldViewModel> additionalFields;
        private MeasurementStruct sectionOne;
        private MeasurementStruct sectionTwo;
        private MeasurementStruct sum;
        private ZSZSchematicViewModel schematicViewModel;
        private List<Type> supportedModules;
        /// <summary>
        /// Obtained with an 'as' cast, so it is null when ConfObj is not a ZSZ_MLG, and the
        /// constructor's first use of it then throws NullReferenceException.
        /// </summary>
        private readonly ZSZ_MLG _concreteConfObj;

        #endregion

        #region Props

        public List<FieldViewModel> Fields
        {
            get { return fields; }
            set { SetProperty(ref fields, value); }
        }

        public List<FieldViewModel> AdditionalFields
        {
            get { return additionalFields; }
            set { SetProperty(ref additionalFields, value); }
        }

        public MeasurementStruct SectionOne
        {
            get { return sectionOne; }
            set { SetProperty(ref sectionOne, value); }
        }

        public MeasurementStruct SectionTwo
        {
            get { return sectionTwo; }
            set { SetProperty(ref sectionTwo, value); }
        }

        public MeasurementStruct Sum
        {
            get { return sum; }
            set { SetProperty(ref sum, value); }
        }

        public ZSZSchematicViewModel SchematicViewModel
        {
            get { return schematicViewModel; }
            set { SetProperty(ref schematicViewModel, value); }
        }

        public List<Type> SupportedModules
        {
            get { return supportedModules; }
            set { SetProperty(ref supportedModules, value); }
        }

        public List<SOLVATIXTrackViewModel> WsmConfigurationTracks { get; set; }
        public List<ModuleStateStruct> ModuleStates           { get; set; }

        public AsyncRelayCommand ReadFlashCommand               { get; set; }
        public AsyncRelayCommand WriteConfigCommand             { get; set; }
        public AsyncRelayCommand WriteTextCommand               { get; set; }
        public ParameterizedRelayCommand<bool> ToggleAllInputRotationsCommand     { get; set; }
        public ParameterizedRelayCommand<bool> ToggleAllOutputRotationsCommand    { get; set; }
        public ParameterizedRelayCommand<bool> ToggleAllGINegationsCommand        { get; set; }
        public ParameterizedRelayCommand<bool> ToggleAllGIEnabledCommand          { get; set; }
        
        public EventsController         EventsController    { get; }
        public IEventsObserver          EventsObserver      { get; }
        public BuffersController        BuffersController   { get; }
        public IBuffersObserver         BuffersObserver     { get; }
        public LogicPointsController    LogicPointsController   { get; }
        public ILogicPointsObserver     LogicPointsObserver     { get; }
        public IRecorderController      RecorderController      { get; }
        #endregion

        #region Constructors

        public ZSZViewModel(ConfigurationObject representedObj)
            : base(representedObj)
        {
            // Cast from the base ConfObj property, which the base constructor has already set from
            // representedObj.
            this._concreteConfObj = ConfObj as ZSZ_MLG;
            
            #region Initialization of MeasurementStructs

            // The lazy Select results are copied into lists so that each FieldViewModel is created
            // once and kept, instead of being rebuilt on every enumeration.
            this.Fields = new List<FieldViewModel>(this.CreateFieldViewModels());
            this.AdditionalFields = new List<FieldViewModel>(this.CreateAdditionalFieldViewModels());
            
            this.ConstructSections();
            #endregion

            #region Event logic initialization

            // Event definitions are loaded before the interpreter is created because the
            // interpreter receives them in its constructor.
            IEnumerable<EventInfo> eventsInfo = IxvoNixDatabaseConnection.Read<EventInfo>("ZSZ_EVENTS");
            this.EventsController = new TALMERENEventsController(this)
            {
                Interpreter = new ZSZEventsInterpreter(this, eventsInfo)
            };

            this.EventsObserver = new TALMERENEventsObserver(this);
            this.AddComponent(EventsObserver);
            #endregion

            #region Buffer handler strategy initialization

            // As with events, only the observer is registered as a component; the controller
            // properties here are not passed to AddComponent.
            this.BuffersObserver = new BufferObserver(this, 14) { Strategy = new Buffers.Strategies.MLG.ZSZBufferHandlerStrategy() };
            this.AddComponent(BuffersObserver);
            #endregion 

            #region Logic points initialization

            this.LogicPointsController = new LogicPointsController(this, 256);
            this.LogicPointsObserver = new ZSZLogicPointsObserver(this);
            this.AddComponent(LogicPointsObserver);
            #endregion

            #region Recorder initialization

            // Stored only in this property and not registered through AddComponent.
            this.RecorderController = new TALMERENRecorderController(this);
            #endregion

            this.SchematicViewModel = new ZSZSchematicViewModel(this);
            this.CaseViewModel      = new ZSZCaseViewModel();

            // hardcoded module states
            this.ModuleStates = new List<ModuleStateStruct>
            {
                new ModuleStateStruct("NAD 1"),
                new ModuleStateStruct("NAD 2"),
                new ModuleStateStruct("NAD 3"),
                new ModuleStateStruct("NAD 4"),
                new ModuleStateStruct("MWE 1"),
                new ModuleStateStruct("MWE 2"),
                new ModuleStateStruct("MLZ"),
                new ModuleStateStruct("ZSZ")
            };

            // Materialized so that both lists stay fixed after construction rather than
            // re-querying the database or configuration on each read.
            this.SupportedModules          = this.GetSupportedModules().ToList();
            this.WsmConfigurationTracks = this.CreateWsmConfigurationTracks().ToList();

            this.ConstructCommands();
        }

        /// <summary>
        /// The base handling runs first. After that, only children that are IManager and virtual
        /// get their buffer strategy remapped; other children return early.
        /// </summary>
        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            base.OnChildAdded(child);

            if (!(child is IManager))
                return;

            // remap VEs only
            if (!child.ConfObj.IsVirtual)
                return;

            // Assumes every virtual IManager child exposes an IBuffersObserver component, since
            // Strategy is read without a null check.
            var bufferStrategy = child.GetComponent<IBuffersObserver>().Strategy;

            // The strategy's runtime type selects the branch, and each branch returns, so only the
            // first matching type is handled.
            if (bufferStrategy is MWEBufferHandlerStrategy)
            {
                var mweStrategy = bufferStrategy as MWEBufferHandlerStrategy;
                var mwes        = this.FindChildrenOfType<MWEViewModel>();

                // Offset is the child's 1-based position among the MWE children: the second MWE
                // child gets offset 2, on page 5.
                mweStrategy.offset = mwes.IndexOf(child) + 1;
                // MWE modules use page 5, ZSZ SOLVATIX modules page 6 and WSM modules page 7.
                mweStrategy.pageOffset = 5;
                return;
            }

            if (bufferStrategy is ZSZ_SOLVATIXBufferHandlerStrategy)
            {
                ZSZ_SOLVATIXBufferHandlerStrategy zszSolvatixStrategy = bufferStrategy as ZSZ_SOLVATIXBufferHandlerStrategy;
                var zszSolvatixCollection                        = this.FindChildrenOfType<ZSZ_SOLVATIXViewModel>();

                // Same 1-based numbering, counted among ZSZ_SOLVATIX children only, so MWE and
                // SOLVATIX modules are numbered independently.
                zszSolvatixStrategy.offset = zszSolvatixCollection.IndexOf(child) + 1;
                zszSolvatixStrategy.pageOffset = 6;
                return;
            }

            // The WSM strategy exposes Offset and PageOffset as capitalized members, unlike the
            // other two strategies.
            if (bufferStrategy is WSMBufferHandlerStrategy)
            {
                WSMBufferHandlerStrategy wsmStrategy = bufferStrategy as WSMBufferHandlerStrategy;
                var wsmModules                       = this.FindChildrenOfType<WSMViewModel>();
                
                wsmStrategy.Offset = wsmModules.IndexOf(child) + 1;
                wsmStrategy.PageOffset = 7;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The inputs list is checked before the outputs list, so a duplication present in both is
        /// treated as an input. If no definition has the given number, the description becomes
        /// empty but Number is still set. A duplication in neither list is left unchanged, and only
        /// an info entry is logged.
        /// </summary>
        public void MatchDefinitionToAddress(LogicalPointDuplication duplication, byte address)
        {
            if (this._concreteConfObj.InputDuplications.Contains(duplication))
            {
                var definition = this._concreteConfObj.InputsDefinitions.FirstOrDefault(x => x.Number == address);
                duplication.Description = definition?.Description ?? String.Empty;
                duplication.Number = address;
                return;
            }

            if (this._concreteConfObj.OutputDuplications.Contains(duplication))
            {
                var definition = this._concreteConfObj.OutputsDefinitions.FirstOrDefault(x => x.Number == address);
                duplication.Description = definition?.Description ?? String.Empty;
                duplication.Number = address;
                return;
            }

            Reporter.Log(LOG_ENTRY_TYPE.INFO, "Duplication point not found in neither input duplications nor output duplications");
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Offsets place Sum between the two sections: SectionOne 0, Sum 1, SectionTwo 2.
        /// </summary>
        private void ConstructSections()
        {
            SectionOne = new MeasurementStruct("Sekcja 1");
            SectionTwo = new MeasurementStruct("Sekcja 2");
            Sum = new MeasurementStruct("Suma");

            SectionOne.Offset = 0;
            Sum.Offset        = 1;
            SectionTwo.Offset = 2;
        }

        /// <summary>
        /// Lazy: each enumeration constructs new track view models, so callers materialize the
        /// result once.
        /// </summary>
        IEnumerable<SOLVATIXTrackViewModel> CreateWsmConfigurationTracks()
        {
            return this._concreteConfObj.WsmModulesConfiguration.Select(x => new SOLVATIXTrackViewModel(x));
        }

        IEnumerable<FieldViewModel> CreateFieldViewModels()
        {
            return this._concreteConfObj.Fields.Select(f => new FieldViewModel(f) { ParentViewModel = this });
        }

        IEnumerable<FieldViewModel> CreateAdditionalFieldViewModels()
        {
            return this._concreteConfObj.AdditionalFields.Select(f => new FieldViewModel(f) { ParentViewModel = this });
        }

        /// <summary>
        /// Yields the runtime types of the module objects the database reports as available for
        /// this configuration object.
        /// </summary>
        private IEnumerable<Type> GetSupportedModules()
        {
            return ConfigurationObjectDatabase.GetAvailableModules(this.ConfObj).Select(x => x.GetType()); 
        }

        /// <summary>
        /// Each toggle command sets the same flag on every item of its list to the bool parameter.
        /// The three IO commands pass this view model's configuration object to the DataIO service
        /// asynchronously.
        /// </summary>
        private void ConstructCommands()
        {
            this.ToggleAllInputRotationsCommand = new ParameterizedRelayCommand<bool>(e =>
            {
                this._concreteConfObj.InputDuplications.ForEach(d => { d.IsNegation = e; });
            });

            this.ToggleAllOutputRotationsCommand = new ParameterizedRelayCommand<bool>(e =>
            {
                this._concreteConfObj.OutputDuplications.ForEach(d => { d.IsNegation = e; });
            });

            this.ToggleAllGINegationsCommand = new ParameterizedRelayCommand<bool>(e =>
            {
                this._concreteConfObj.GIProcessDefinitions.ForEach(d => { d.Negated = e; });
            });

            this.ToggleAllGIEnabledCommand = new ParameterizedRelayCommand<bool>(e =>
            {
                this._concreteConfObj.GIProcessDefinitions.ForEach(d => { d.Enabled = e; });
            });

            this.ReadFlashCommand   = new AsyncRelayCommand(() => IxvoNix.Core.DataIO.Service.ReadFlash(this.ConfObj));
            this.WriteConfigCommand = new AsyncRelayCommand(() => IxvoNix.Core.DataIO.Service.WriteConfig(this.ConfObj));
            this.WriteTextCommand   = new AsyncRelayCommand(() => IxvoNix.Core.DataIO.Service.WriteTexts(this.ConfObj));
        }
        #endregion

        #region Public methods
        public void DisableAll()
        {
            // Enumerable.Repeat repeats the same reference, so the list holds five references to
            // one shared zero-filled 22-byte array.
            List<byte[]> disabledBuffers = Enumerable.Repeat(new byte[22], 5).ToList();
            this.SectionOne?.TranslateBuffers(disabledBuffers);
            this.SectionTwo?.TranslateBuffers(disabledBuffers);
            this.Sum?.TranslateBuffers(disabledBuffers);

            // Only direct children are called here; deeper levels are reached through each child's
            // own DisableAll.
            foreach (var manager in Children.OfType<IManagesBuffers>())
            {
                manager.DisableAll();
            }
        }

        /// <summary>
        /// Virtual children are excluded because they are configured rather than physically
        /// present.
        /// </summary>
        protected override void TranslatePresenceList()
        {
            this.PresenceList = new SafeObservableCollection<ConfigurationObject>(ConfObj.Children.Where(x => x.IsVirtual == false));
        }

        /// <summary>
        /// Does nothing when CanFetch reports false. A non-MLGBase configuration throws
        /// ArgumentException before any fetch starts.
        /// </summary>
        protected override async Task ReadExistingPresenceList()
        {
            if (await this.ConfObj.CanFetch())
            {
                Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Reading existing presence list");
                MLGBase logicalTree                    = this.ConfObj as MLGBase ?? throw new ArgumentException();
                CancellationTokenSource cancelTokenSrc = new CancellationTokenSource();
                CancellationToken cancelToken          = cancelTokenSrc.Token;

                var fetchResult = await logicalTree.TreeFetcherStrategy.FetchLogicalTreeAsync(logicalTree.Connection, cancelToken, Reporter.Instance);
                // fetchResult is used only for this logged count; the presence list below is
                // rebuilt from ConfObj.Children with the same non-virtual filter as
                // TranslatePresenceList.
                Reporter.Log(null, LOG_ENTRY_TYPE.INFO, $"Found {fetchResult.Children.Count} modules");

                this.PresenceList = new SafeObservableCollection<ConfigurationObject>(ConfObj.Children.Where(x => x.IsVirtual == false));
            }
        }
        #endregion
    }
}
