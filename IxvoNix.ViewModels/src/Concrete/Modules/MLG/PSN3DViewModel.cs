/*
 * View model for the PSN3D MLG device. It keeps the base MLG commands and adds a buffer observer,
 * an events controller and observer, a set of named status flags, and an order that toggles manual
 * unblocking. The buffer strategy and the event interpreter are PSN3D-specific and are attached at
 * construction.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.PSN_3D;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.Devices;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Interpreters;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG
{
    public class PSN3DViewModel : MLGViewModel, IManagesBuffers, IManagesEvents
    {
        /// <summary>
        /// The unblocking order works like pressing the device's unblocking button, so it is sent as
        /// an induce order; its command number names the kind of unblocking.
        /// </summary>
        private const ORDER_TYPE DEBLOCKAGE_ORDER = ORDER_TYPE.INDUCE;

        /// <summary>
        /// The constructor throws unless the represented object is a PSN3D_MLG, so this field is
        /// never null once construction succeeds.
        /// </summary>
        private readonly PSN3D_MLG _concreteConfObj;
        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }
        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }

        /// <summary>
        /// Named display flags, all false until something sets them.
        /// </summary>
        public NamedBinding<bool>[] Flags { get; }

        public AsyncRelayCommand SendToggleDeblockageOrderCommand { get; }

        public PSN3DViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            _concreteConfObj = representedObj as PSN3D_MLG ?? throw new ArgumentException("Invalid confObj type.");

            this.Flags = new NamedBinding<bool>[]
            {
                new NamedBinding<bool>("Napięcie SN faza L1", false),
                new NamedBinding<bool>("Napięcie SN faza L2", false),
                new NamedBinding<bool>("Napięcie SN faza L3", false),
                new NamedBinding<bool>("Aktywny przycisk deblokady", false),
                new NamedBinding<bool>("Wejśćie WE1", false),
                new NamedBinding<bool>("Wejśćie WE2", false),
                new NamedBinding<bool>("Przekaźnik PK1", false),
                new NamedBinding<bool>("Przekaźnik PK2", false),
                new NamedBinding<bool>("Deblokada PK1", false),
                new NamedBinding<bool>("Deblokada PK2", false)
            };


            // The strategy is assigned before the observer is added as a component, so it already
            // has one when it becomes reachable through the component list.
            this.BuffersObserver = new BufferObserver(this, 1);
            this.BuffersObserver.Strategy = new PSN3DBufferHandlerStrategy();
            this.AddComponent(BuffersObserver);

            // The interpreter is attached to the controller, while only the events observer is
            // registered as a component.
            EventsController = new TALMERENEventsController(this);
            EventsController.Interpreter = new PSN3DEventsInterpreter(this);
            EventsObserver = new TALMERENEventsObserver(this);
            this.AddComponent(EventsObserver);

            SendToggleDeblockageOrderCommand = new AsyncRelayCommand(this.SendToggleDeblockageOrder);
        }

        /// <summary>
        /// Needs both fetch and write permission and reports each lack differently: no fetch access
        /// is shown as no connection, and fetch without write is shown as missing rights. The frame
        /// has no payload and uses the INDUCE order with the manual-switch unblocking type as its
        /// command number. It succeeds only when the reply passes IsConfirmationFrame.
        /// </summary>
        private async Task SendToggleDeblockageOrder()
        {
            if (await _concreteConfObj.CanFetch())
            {
                if (await _concreteConfObj.CanWrite())
                {
                    byte[] toggle_deb_frame = _concreteConfObj.Connection.CreateFrame(null, DEBLOCKAGE_ORDER, (byte)DEBLOCKAGE_TYPE.SWITCH_MANUAL, 00);
                    if (await _concreteConfObj.Connection.ExchangeWriteAsync(toggle_deb_frame, TALMERENUtils.IsConfirmationFrame))
                    {
                        Reporter.Status( APPLICATION_STATUS.NORMAL,UserMessages.OrderWriteSuccessfull);
                    }
                    else
                    {
                        Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.OrderWriteFailed);
                    }
                }
                else
                {
                    Reporter.StatusError("Brak uprawnień do wykonania tej operacji");
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }

        public void DisableAll()
        {
            
        }
    }
}
