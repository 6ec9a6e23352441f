/*
 * Presents an ATS3_MLG device: one TrackViewModel per power track, buffer, logic-point and event
 * observers, and an IEC points export to Excel. When a child module is added, OnChildAdded either
 * sets the LCD flag on the front-panel model or gives an MWE, SOLVATIX or MAI buffer strategy an
 * offset and a page offset. That offset is computed from the child's position among its siblings
 * of the same type, so the order in which children are added decides it. DisableAll clears
 * BufferActive on every track and then passes down to children that manage buffers.
 */
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.DataIO.Excel;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Cases;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using TrackViewModel = IxvoNix.ViewModels.Concrete.Modules.MLG.ATS3.TrackViewModel;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.LogicPoints.Controllers;
using IxvoNix.ViewModels.LogicPoints.Interfaces;
using System.Collections.Generic;
using System.Linq;
   
namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    public class ATS3ViewModel : LogicPointsMLGViewModel, IManagesBuffers, IManager, IManagesLogicPoints, IManagesEvents, IProvidesIECPoints
    {
        private readonly ATS3_MLG _concreteConfObj;

        private List<TrackViewModel> tracks;

        public List<TrackViewModel> Tracks { get => tracks; set => SetProperty(ref tracks, value); }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public LogicPointsController LogicPointsController { get; }
        public ILogicPointsObserver LogicPointsObserver { get; }

        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }

        public RelayCommand ExportToExcelCommand { get; }
        
        public ATS3ViewModel([IxvoNix.ViewModels.Constants.IndexMaps.MLGKey] IxvoNix.Core.ConfigurationObject representedObj) : base(representedObj)
        {
            // Direct cast, so a represented object of any other type throws InvalidCastException
            // before any observer is created.
            _concreteConfObj = (ATS3_MLG)ConfObj;
            BuffersObserver = new BufferObserver(this, 3);
            BuffersObserver.Strategy = new Buffers.Strategies.MLG.ATS3BufferHandlerStrategy();
            AddComponent(BuffersObserver);

            LogicPointsController = new LogicPointsController(this, 0x100);
            LogicPointsObserver = new LogicPointsObserver(this);
            AddComponent(LogicPointsObserver);

            EventsController = new TALMERENEventsController(this) { Interpreter = new Events.Interpreters.ATS3EventsInterpreter(this) };
            EventsObserver = new Events.TALMERENEventsObserver(this);
            AddComponent(EventsObserver);

            ExportToExcelCommand = new RelayCommand(() => ExportToIECExcel());

            this.CaseViewModel = new AutomationCaseViewModel(this);
            // The Select in CreateTrackViewModels is lazy. Copying it into a List creates each
            // track view model once, each with this as ParentViewModel.
            Tracks = new List<TrackViewModel>(CreateTrackViewModels());
        }

        IEnumerable<TrackViewModel> CreateTrackViewModels() => _concreteConfObj.PowerTracks.Select(t=>new TrackViewModel(t) { ParentViewModel = this});

        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            base.OnChildAdded(child);

            // A front child whose model is an ATS3Front_Model only gets HasLcd set and returns. If
            // its model is another type, control falls through to the IManager checks.
            if (child is ATS3Front_ViewModel)
            {
                var mlg = (child as ATS3Front_ViewModel).ConfObj as ATS3Front_Model;
                if (mlg != null)
                {
                    mlg.HasLcd = !this._concreteConfObj.IsNoLcdVersion;
                    return;
                }
            }

            // Each strategy branch sets offset, sets pageOffset to 1 and returns; a child whose
            // strategy matches no branch is left unchanged.
            if (child is IManager)
            {
                var strategy = child.GetComponent<IBuffersObserver>().Strategy;

                if (strategy is MWEBufferHandlerStrategy mweStrategy)
                {
                    var device = ConfObj as ATS3_MLG;
                    var mwes = this.FindChildrenOfType<MWEViewModel>();

                    // MWE offsets are odd, step by two and are shifted by NumVirtualModules[2].
                    // With that value at 2, the first MWE gets (0 + 2) * 2 + 1 = 5 and the second
                    // gets (1 + 2) * 2 + 1 = 7.
                    mweStrategy.offset = (mwes.IndexOf(child) + device.NumVirtualModules[2]) * 2 + 1;
                    mweStrategy.pageOffset = 1;
                    return;
                }

                if (strategy is SOLVATIXBufferHandlerStrategy solvatixStrategy)
                {
                    var mwys = this.FindChildrenOfType<SOLVATIXViewModel>();
                    // SOLVATIX offsets start at 14, so the first SOLVATIX uses 14 and the second uses 15.
                    solvatixStrategy.offset = mwys.IndexOf(child) + 14;
                    solvatixStrategy.pageOffset = 1;
                    return;
                }

                if (strategy is MAIBufferHandlerStrategy maiStrategy)
                {
                    var mais = this.FindChildrenOfType<MAIViewModel>();
                    // MAI offsets start at 1, so the first MAI child gets 1 and the second gets 2.
                    maiStrategy.offset = mais.IndexOf(child) + 1;
                    maiStrategy.pageOffset = 1;
                    return;
                }
            }
        }
        
        /// <summary>
        /// Writes the export in a fixed order: device name and header, serial number, communication
        /// ports, then tracks. The using block disposes the exporter even if a step throws.
        /// </summary>
        protected override void ExportIECPointsToExcelOnFilepath(string filePath, IxvoNix.Core.ConcreteModels.MLG.MLGBase device)
        {
            using (var ex = new ATS3_IECPointsExporter(filePath))
            {
                ex.Open();
                ex.WriteDeviceName(device.Name, device.Header);
                ex.WriteGeneralInfo(device.SerialNumber);
                ex.WriteCommunicationPortsInfo(device.CommPorts.ToArray());
                ex.ExportTracks(device);
            }
        }


        /// <summary>
        /// Resets this device's own tracks first, then each child that manages buffers.
        /// </summary>
        public void DisableAll()
        {
            foreach (var track in this.Tracks)
            {
                track.BufferActive = false;
            }

            foreach (var mod in this.Children.OfType<IManagesBuffers>())
            {
                mod.DisableAll();
            }
        }
    }
}
