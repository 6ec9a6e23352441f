/*
 * View model for an SC64_MLG configuration object, built once in the constructor. The constructor
 * rejects any other configuration type, then wires an events controller with a signalization
 * interpreter. It also creates an events observer and a buffer observer using the generic MLG
 * buffer strategy, and registers both observers as components. It then builds the automation case
 * view model from the object's IsZSCDevice flag, and the two commands. The IsSlave command writes
 * straight into the wrapped configuration object.
 */
using System;
using System.Linq;

using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Devices.Base;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Interpreters;
using IxvoNix.ViewModels.Cases;


namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    public class SC64ViewModel : MLGViewModel, IManagesEvents, IManager, IManagesBuffers, IProvidesIECPoints
    {
        #region Fields

        private readonly SC64_MLG _concreteConfObj = null;

        #endregion

        #region Properties

        public EventsController   EventsController   { get; }
        public IEventsObserver    EventsObserver      { get; }
        public BuffersController  BuffersController   { get; }
        public IBuffersObserver   BuffersObserver     { get; }
        
        /// <summary>
        /// Recomputed from Children on every read, so it always reflects the current children but
        /// allocates a new array each time.
        /// </summary>
        public FrontPanelViewModel[] Fronts => Children.OfType<FrontPanelViewModel>().ToArray();

        public ParameterizedRelayCommand<bool> ChangeIsSlavePropertyValueCommand { get; }
        public RelayCommand ExportToExcelCommand { get; }

        #endregion

        #region Constructors

        public SC64ViewModel(Core.ConfigurationObject representedObj)
            : base(representedObj)
        {
            // Failing fast here guarantees _concreteConfObj is non-null for every later member,
            // which dereference it without checks.
            this._concreteConfObj = representedObj as SC64_MLG ?? throw new ArgumentException("Invalid configuration object type");

            // Only the observers are passed to AddComponent; the controller is held solely through
            // this property.
            this.EventsController = new TALMERENEventsController(this)
            {
                Interpreter = new SignalizationEventsInterpreter(this)
            };

            this.EventsObserver = new TALMERENEventsObserver(this);
            this.AddComponent(EventsObserver);

            this.BuffersObserver = new BufferObserver(this, 3) { Strategy = new MLGBufferHandlerStrategy<SC64ViewModel>() };
            this.AddComponent(BuffersObserver);

            this.CaseViewModel = new AutomationCaseViewModel(this, this._concreteConfObj.IsZSCDevice);

            this.ExportToExcelCommand               = new RelayCommand(this.ExportToIECExcel);
            this.ChangeIsSlavePropertyValueCommand  = new ParameterizedRelayCommand<bool>(this.ChangeIsSlavePropertyValue);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Switching to slave enables clone slot 0 and clears every later slot, so exactly one
        /// clone stays enabled. Switching back to master changes only IsSlave and leaves the clone
        /// flags as they were.
        /// </summary>
        private void ChangeIsSlavePropertyValue(bool isSlave)
        {
            this._concreteConfObj.IsSlave = isSlave;

            if (isSlave)
            {
                this._concreteConfObj.IsCloneEnabled[0].Prop = true;

                for (int i = 1; i < this._concreteConfObj.IsCloneEnabled.Count; i++)
                    this._concreteConfObj.IsCloneEnabled[i].Prop = false;
            }
        }

        #endregion

        #region Public methods

        public void DisableAll()
        {
        }

        #endregion
    }
}
