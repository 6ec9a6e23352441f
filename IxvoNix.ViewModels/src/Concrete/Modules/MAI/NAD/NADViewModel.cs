/*
 * Presents one NAD_Model as a module view model and runs its calibration. The constructor checks
 * the model type, attaches a 16-page NADBufferObserver with NADBufferHandlerStrategy, wraps each
 * model track with a back reference to this view model, and builds the two commands.
 * RunCalibrationCommand hands control to NADCalibration with the current ReferenceValue. While
 * that runs, IsCalibrationRunning is true and _calibrationCts holds the token that
 * CancelCalibrationCommand cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Buffers.Components.Specific;
using IxvoNix.ViewModels.Buffers.Strategies;
using IxvoNix.ViewModels.Interfaces;
using IxvoNix.ViewModels.Misc;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI.NAD
{
    /// <summary>
    /// View model of a NAD measuring module (NAD_Model): its eight tracks, the power values, the
    /// buffer observer (16 pages, NADBufferHandlerStrategy) and the automatic calibration of the
    /// tracks against ReferenceValue (NADCalibration).
    /// </summary>
    public class NADViewModel : ModuleBaseViewModel, IManagesBuffers, IManagesTracks, IManager
    {
        public const int NUMBER_OF_BUFFER_PAGES = 16;

        private readonly NAD_Model _concreteConfObj;
        private List<TrackViewModel> tracks;
        private int referenceValue;
        private int calibrationProgess;
        private bool isCalibrationRunning;
        /// <summary>
        /// Non-null only while RunCalibration is running; CancelCalibration reads it from the other
        /// command.
        /// </summary>
        private CancellationTokenSource _calibrationCts;

        public List<TrackViewModel> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        /// <summary>
        /// Created with the view model and never replaced, since the property has no setter.
        /// </summary>
        public NADPowerValues PowerValues { get; } = new NADPowerValues();

        /// <summary>
        /// Value the tracks are compared with (Delta) and calibrated to; 0 turns the comparison off.
        /// </summary>
        public int ReferenceValue
        {
            get => referenceValue;
            set => SetProperty(ref referenceValue, value);
        }

        /// <summary>
        /// Share of calibrated tracks in percent while a calibration runs.
        /// </summary>
        public int CalibrationProgess
        {
            get => calibrationProgess;
            set => SetProperty(ref calibrationProgess, value);
        }

        public bool IsCalibrationRunning
        {
            get => isCalibrationRunning;
            private set => SetProperty(ref isCalibrationRunning, value);
        }

        public IBuffersObserver BuffersObserver { get; }

        /// <summary>
        /// Parameter: true calibrates the direct current tracks, false the alternating ones.
        /// </summary>
        public ParameterizedAsyncRelayCommand<bool> RunCalibrationCommand { get; }

        public RelayCommand CancelCalibrationCommand { get; }

        public NADViewModel(ConfigurationObject representedObj) : base(representedObj)
        {
            _concreteConfObj = representedObj as NAD_Model ?? throw new ArgumentException("Represented object in NADViewModel must be of type NAD_Model");

            BuffersObserver = new NADBufferObserver(this, NUMBER_OF_BUFFER_PAGES);
            BuffersObserver.Strategy = new NADBufferHandlerStrategy();
            AddComponent(BuffersObserver);

            Tracks = _concreteConfObj.Tracks.Select(x => new TrackViewModel(x) { ParentViewModel = this }).ToList();

            RunCalibrationCommand = new ParameterizedAsyncRelayCommand<bool>(RunCalibration);
            CancelCalibrationCommand = new RelayCommand(CancelCalibration);
        }

        private async Task RunCalibration(bool directCurrent)
        {
            // The call ends quietly on a second start while one runs, on a reference of zero or
            // below, or on a model that cannot be written; CanWrite is only awaited when the first
            // two checks pass.
            if (IsCalibrationRunning || ReferenceValue <= 0 || !await ConfObj.CanWrite())
            {
                return;
            }

            // A fresh source for each run, so a token cancelled in an earlier run does not stop
            // this one.
            _calibrationCts = new CancellationTokenSource();
            IsCalibrationRunning = true;
            try
            {
                await new NADCalibration(this, ReferenceValue, directCurrent).Run(_calibrationCts.Token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation ends the run with an info log entry, while any other exception
                // leaves the method after the finally block.
                Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "NAD calibration cancelled");
            }
            finally
            {
                // This runs on every outcome: the flag is cleared so a new run can start, and the
                // field is nulled so a later cancel finds nothing to cancel.
                IsCalibrationRunning = false;
                _calibrationCts.Dispose();
                _calibrationCts = null;
            }
        }

        private void CancelCalibration()
        {
            // Does nothing when no calibration runs, because the field is then null.
            _calibrationCts?.Cancel();
        }

        public void DisableAll()
        {
            foreach (var track in Tracks)
            {
                // Tracks whose state is null keep it; only known states are cleared.
                if (track.BufferActive != null)
                {
                    track.BufferActive = false;
                }
            }
        }

        public bool?[] GetStates()
        {
            return Tracks.Select(x => x.BufferActive).ToArray();
        }

        public int GetAddress()
        {
            return ConfObj.Address;
        }

        public void ToggleBlockObservers(bool observersBlocked)
        {
            // Same order as the other managers: own observers first, then IManager children,
            // recursively.
            foreach (var observer in GetComponents<IObserver>())
            {
                observer.ToggleBlock(observersBlocked);
            }

            foreach (var child in Children)
            {
                if (child is IManager manager)
                {
                    manager.ToggleBlockObservers(observersBlocked);
                }
            }
        }
    }
}
