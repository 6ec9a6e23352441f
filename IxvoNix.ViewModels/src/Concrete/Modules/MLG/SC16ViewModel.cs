/*
 * View model for the SC16 MLG device. On top of the base MLG commands, it builds one
 * TrackViewModel per power track, wires a buffer observer and an events controller with a
 * signalization interpreter, and replaces the case view model with an automation case view model.
 * When child modules are added, it configures their buffer strategies with offsets based on their
 * position among siblings of the same type. Its IEC export uses an SC16-specific exporter, and
 * DisableAll turns off buffering on its tracks and on children that manage buffers.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.DataIO.Excel;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Cases;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using TrackViewModel = IxvoNix.ViewModels.Concrete.Modules.MLG.SC16.TrackViewModel;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Interpreters;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    public class SC16ViewModel : MLGViewModel, IManagesBuffers, IManagesEvents, IProvidesIECPoints
    {
        private List<TrackViewModel> tracks;     
        private bool isSlave;
        /// <summary>
        /// Taken with as; the track creation and the mode toggle below read it directly.
        /// </summary>
        private readonly SC16_MLG _concreteConfObj;
        public List<TrackViewModel> Tracks
        {
            get => tracks;
            set => this.SetProperty(ref tracks, value);
        }

       
        public bool IsSlave { get => isSlave; set => this.SetProperty(ref isSlave, value); }
        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }
        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }
        public RelayCommand ExportToExcelCommand { get; }
        public RelayCommand ToggleDeviceModeCommand { get; }

        public SC16ViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            _concreteConfObj = representedObj as SC16_MLG;
			ToggleDeviceModeCommand = new RelayCommand(ToggleDeviceMode);
            EventsController = new TALMERENEventsController(this);
            EventsController.Interpreter = new SignalizationEventsInterpreter(this);
            EventsObserver = new TALMERENEventsObserver(this);
            this.AddComponent(EventsObserver);

            this.BuffersObserver = new BufferObserver(this, 3);
            this.BuffersObserver.Strategy = new Buffers.Strategies.MLG.SC16BufferHandlerStrategy();
            this.AddComponent(BuffersObserver);

            this.ExportToExcelCommand = new RelayCommand(this.ExportToIECExcel);
            // Replaces the plain CaseViewModel set by the base constructor.
            this.CaseViewModel = new AutomationCaseViewModel(this, false);
            // Select is lazy; copying it into a List creates the track view models once, each
            // linked back to this view model.
            this.Tracks = new List<TrackViewModel>(CreateTrackViewModels());

        }
        /// <summary>
        /// Flips the IsSlave flag held by the SC16 model.
        /// </summary>
        private void ToggleDeviceMode()
        {
            this._concreteConfObj.IsSlave = !this._concreteConfObj.IsSlave;
        }
        private IEnumerable<TrackViewModel> CreateTrackViewModels()
        {
            return this._concreteConfObj.PowerTracks.Select(x => new TrackViewModel(x)
            {
                ParentViewModel = this
            });
        }
        /// <summary>
        /// Gives each MWE and SOLVATIX child a buffer offset derived from its position among siblings of
        /// the same type; front panels and children without a buffer observer are left alone.
        /// </summary>
        public override void OnChildAdded(ModuleBaseViewModel child)
        {
            // The base class runs first, so the new child should already be among the children
            // searched below. IndexOf returns -1 for a child it cannot find, which would give an
            // MWE offset of -1 or a SOLVATIX offset of 13.
            base.OnChildAdded(child);

            if (child is SC16Front_ViewModel)
            {
                return;
            }

            var bufferObserver = child.GetComponent<BufferObserver>();

            if (bufferObserver is null)
            {
                return; 
            }

            // Every child with a BufferObserver gets Asks set to 3, even when neither strategy
            // below matches.
            bufferObserver.Asks = 3;

            if (child.GetComponent<IBuffersObserver>().Strategy is MWEBufferHandlerStrategy strat)
            {
                var mweVMs = FindChildrenOfType<MWEViewModel>();
                var number = mweVMs.IndexOf(child);
                // MWE offsets are odd numbers starting at 1: the first MWE (index 0) gets 1, and
                // the third (index 2) gets 5.
                strat.offset = number*2+1;
                strat.pageOffset = 1;
                return;
            }

            if (child.GetComponent<IBuffersObserver>().Strategy is SOLVATIXBufferHandlerStrategy strate)
            {
                var solvatixVMs = FindChildrenOfType<SOLVATIXViewModel>();
                var numbe = solvatixVMs.IndexOf(child);
                // SOLVATIX offsets start at 14, e.g. the second SOLVATIX (index 1) gets offset 15.
                strate.offset = numbe+14;
                strate.pageOffset = 1;
            }
        }
        public void DisableAll()
        {
            // Tracks are switched off first; then each direct child that implements
            // IManagesBuffers is asked to disable its own buffers.
            foreach (TrackViewModel track in this.Tracks)
            {
                track.BufferActive = false;
            }

            foreach (IManagesBuffers child in this.Children.OfType<IManagesBuffers>())
            {
                child.DisableAll();
            }
        }

        /// <summary>
        /// The SC16 exporter is disposed by the using block even on error.
        /// </summary>
        protected override void ExportIECPointsToExcelOnFilepath(string filePath, MLGBase device)
        {
            using (SC16_IECPointsExporter exporter = new SC16_IECPointsExporter(filePath))
            {
                exporter.Open();
                //write device info
                exporter.WriteDeviceName(device.Name, device.Header);
                exporter.WriteGeneralInfo(device.SerialNumber);
                exporter.WriteCommunicationPortsInfo(device.CommPorts.ToArray());
                exporter.ExportTracks(device);
            }



        }

    }
}
