/*
 * Provides the OTS module view model and thin view model wrappers for its input and output tracks.
 * The module exposes GPS and GSM link status, signal strength and an error flag as notifying
 * properties. Its constructor wraps every configured track and registers a buffer observer and an
 * events observer as components.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.OTS;
using IxvoNix.Core.ConcreteModels.MLG.OTS.Tracks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Controllers;
using IxvoNix.ViewModels.Buffers.Strategies.MLG;
using IxvoNix.ViewModels.Events;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.OTS
{
    /// <summary>
    /// Adds nothing to the base class; it only fixes the track type to InputTrack.
    /// </summary>
    public class InputTrackViewModel : TrackViewModelBase<InputTrack>
    {
        public InputTrackViewModel(InputTrack track) : base(track)
        {
        }
    }

    public class OutputTrackViewModel : TrackViewModelBase<OutputTrack>
    {
        public OutputTrackViewModel(OutputTrack track) : base(track)
        {

        }
    }

    public class OTSViewModel : MLGViewModel, IManagesBuffers, IManagesEvents
    {
        /// <summary>
        /// Each value's Description attribute holds the text shown for that status.
        /// </summary>
        public enum GPS_STATUS
        {
            [Description("Brak połączenia")]
            NOT_CONNECTED = 0,
            [Description("Połączono")]
            CONNECTED = 1
        }

        /// <summary>
        /// The numeric values 0 to 3 are set explicitly, so a raw integer status converts directly
        /// to these members.
        /// </summary>
        public enum GSM_STATUS
        {
            [Description("Brak połączenia")]
            NOT_CONNECTED = 0,
            [Description("Urządzenie zarejestrowane w sieci")]
            REGISTERED = 1,
            [Description("Połączenia z siecią niestabilne")]
            UNSTABLE = 2,
            [Description("Błąd połączenia")]
            ERROR = 3
        }

        private GPS_STATUS gpsStatus;
        public GPS_STATUS GPSStatus
        {
            get => gpsStatus;
            set => SetProperty(ref gpsStatus, value);
        }

        private GSM_STATUS gsmStatus;
        public GSM_STATUS GSMStatus
        {
            get => gsmStatus;
            set => SetProperty(ref gsmStatus, value);
        }

        /// <summary>
        /// This value and SignalStrengthPercent are stored independently. Nothing in this class
        /// derives one from the other, so both must be set.
        /// </summary>
        private int signalStrength;
        public int SignalStrength
        {
            get => signalStrength;
            set => SetProperty(ref signalStrength, value);
        }

        private double signalStrengthPercent;
        public double SignalStrengthPercent
        {
            get => signalStrengthPercent;
            set => SetProperty(ref signalStrengthPercent, value);
        }

        /// <summary>
        /// Like the other status properties, this is only stored and notified here. Its value comes
        /// from whoever sets it.
        /// </summary>
        private bool signalError;
        public bool SignalError
        {
            get => signalError;
            set => SetProperty(ref signalError, value);
        }

        private readonly OTS_MLG _concreteConfObj;

        public InputTrackViewModel[] InputTracks { get; }
        public OutputTrackViewModel[] OutputTracks { get; }

        public BuffersController BuffersController { get; }
        public IBuffersObserver BuffersObserver { get; }

        public EventsController EventsController { get; }
        public IEventsObserver EventsObserver { get; }

        public OTSViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            // A null argument also fails here: null as OTS_MLG gives null, which triggers the
            // ArgumentException.
            _concreteConfObj = representedObj as OTS_MLG ?? throw new ArgumentException("Invalid configuartion object type.");

            // Builds one wrapper per configured track, in configuration order, so InputTracks[i]
            // wraps the model's InputTracks[i].
            InputTracks = _concreteConfObj.InputTracks.Select(t => new InputTrackViewModel(t)).ToArray();
            OutputTracks = _concreteConfObj.OutputTracks.Select(t => new OutputTrackViewModel(t)).ToArray();

            BuffersObserver = new BufferObserver(this, 2);
            // The strategy is assigned before the observer is registered as a component.
            BuffersObserver.Strategy = new OTSBufferHandlerStrategy();

            AddComponent<IBuffersObserver>(BuffersObserver);

            EventsController = new TALMERENEventsController(this);
            EventsObserver = new TALMERENEventsObserver(this);
            AddComponent<IEventsObserver>(EventsObserver);
        }

        public void DisableAll()
        {
        }
    }
}
