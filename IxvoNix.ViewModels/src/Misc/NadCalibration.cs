/*
 * Runs an automatic calibration of a NAD module's tracks against one reference value. Run selects
 * the tracks that show a DC or AC reading and then loops: it refreshes readings through the
 * buffers observer, steps each track's Calibration toward the reference, writes all values to the
 * device and reports progress. A track moves from FirstStage, where it steps until its reading
 * equals the reference, to SecondStage, where it keeps stepping until Delta reaches 1 and then
 * settles at the midpoint of the two boundaries.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Concrete.Modules.MAI.NAD;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Misc
{
    public class NADCalibration : ObservableModel
    {
        private const ushort MIN_MEASURE_VALUE = 2;
        /// <summary>
        /// A track is selected for DC calibration when its absolute DC reading exceeds 2 and
        /// Flags[0] is set; AC needs a reading above 2 with that flag clear.
        /// </summary>
        private static readonly Func<TrackViewModel, bool> isThereDCMeasured = (track) => Math.Abs(track.DirCurrentSecondaryActual) > 2 && track.RepresentedTrack.Flags[0].Prop;
        private static readonly Func<TrackViewModel, bool> isThereACMeasured = (track) => track.AltCurrentSecondaryActual > 2 && !track.RepresentedTrack.Flags[0].Prop;
        private static readonly Func<TrackViewModel, bool> isNotCalibrated = (track) => !(track.CalibrationState == CalibrationState.Calibrated);
        private static readonly Func<TrackViewModel, bool> isFirstStage = (track) => track.CalibrationState == CalibrationState.FirstStage;
        private static readonly Func<TrackViewModel, bool> isSecondStage = (track) => track.CalibrationState == CalibrationState.SecondStage;
        private static readonly Func<TrackViewModel, bool> isCalibrated = (track) => track.CalibrationState == CalibrationState.Calibrated;

        private NADViewModel _target;
        private MLGViewModel _targetParent;

        private int _referenceValue;
        private bool _isDirectCurrent;

        private List<TrackViewModel> _tracksToCalibrate;

        public NADCalibration(ModuleBaseViewModel targetViewModel, int referenceValue, bool isDirectCurrentCalibration)
        {
            // The target must be a NAD whose parent is an MLG, because the parent's observers are
            // blocked during the run.
            if (!(targetViewModel is NADViewModel nad)) throw new ArgumentException("Target in autocalibration task was not NAD");
            if (!(targetViewModel.Parent is MLGViewModel mlg)) throw new ArgumentException("Target's parent is not MLGViewModel");

            _target = nad;
            _targetParent = mlg;
            _referenceValue = referenceValue;

            _isDirectCurrent = isDirectCurrentCalibration;
        }

        public async Task Run(CancellationToken ct)
        {
            try
            {
                SetEnviroment();

                // With no selected tracks, All is true at once and nothing is written; this also
                // keeps GetCalibrationProgressValue from dividing by zero.
                while (!_tracksToCalibrate.All(isCalibrated))
                {
                    await ReadBuffers();

                    CalculateCalibrationValuesFirstStageTracks();
                    CalculateCalibrationValuesSecondStageTracks();

                    // Cancellation is checked after new values are computed but before they are
                    // sent, so a cancelled pass writes nothing.
                    ct.ThrowIfCancellationRequested();

                    await WriteCalibrationValues();

                    _target.CalibrationProgess = GetCalibrationProgressValue();

                    await Task.Delay(150);
                }
            }
            finally
            {
                // Runs on success, cancellation or error, unblocking the parent's observers and
                // resetting progress to zero.
                CleanEnviroment();
            }
        }

        private async Task ReadBuffers()
        {
            var observer = _target.GetComponent<IBuffersObserver>();

            // Without an observer component, readings are not refreshed and the loop works on the
            // last known values.
            if (!(observer is null))
            {
                var buffers = await observer.ObserveAsync(CancellationToken.None);
                if (buffers is null) throw new ArgumentException("Could not refresh buffers data");
                observer.HandleData(buffers);
            }
        }

        private int GetCalibrationProgressValue()
        {
            // Share of calibrated tracks as a percentage; 3 of 4 calibrated gives 75.
            return (int)MathUtils.LimitToRange((_tracksToCalibrate.Count - _tracksToCalibrate.Where(isNotCalibrated).Count()) * 100d / _tracksToCalibrate.Count, 0d, 100d);
        }

        private void CleanEnviroment()
        {
            _targetParent.ToggleBlockObservers(false);
            _target.CalibrationProgess = 0;
        }

        private void SetEnviroment()
        {
            _targetParent.ToggleBlockObservers(true);
            _target.CalibrationProgess = 0;

            _tracksToCalibrate = _target.Tracks.Where(_isDirectCurrent ? isThereDCMeasured : isThereACMeasured).ToList();
            foreach (var t in _tracksToCalibrate)
            {
                t.CalibrationState = CalibrationState.FirstStage;
                t.FirstBoundary = 0;
                t.SecondBoundary = 0;
            }
        }

        private void CalculateCalibrationValuesFirstStageTracks()
        {
            foreach (var track in _tracksToCalibrate.Where(isFirstStage))
            {
                var value = _isDirectCurrent ? Math.Abs(track.DirCurrentSecondaryActual) : Convert.ToInt32(track.AltCurrentSecondaryActual);

                // Step size: a Delta of 5 gives 50, while any Delta of 2 or less gives 2.
                var delta = track.Delta > 2 ? track.Delta * 10 : 2;

                delta = MathUtils.LimitToRange(delta, 0, ushort.MaxValue);

                if (value > _referenceValue)
                {
                    track.Increment = -delta;
                    // The step is subtracted and the result is held at 0 or above. 100 - 50 gives
                    // 50, but 30 - 50 gives 0.
                    track.RepresentedTrack.Calibration = (ushort)Math.Max(track.RepresentedTrack.Calibration + track.Increment, 0);
                }
                else if (value < _referenceValue)
                {
                    track.Increment = delta;
                    track.RepresentedTrack.Calibration += (ushort)track.Increment;
                }
                else
                {
                    // Only an exact match with the reference ends the first stage, and the current
                    // value is kept as the first boundary.
                    track.CalibrationState = CalibrationState.SecondStage;
                    track.FirstBoundary = track.RepresentedTrack.Calibration;
                }
            }
        }

        private void CalculateCalibrationValuesSecondStageTracks()
        {
            foreach (var track in _tracksToCalibrate.Where(isSecondStage))
            {
                // Until Delta reaches 1, the value keeps moving up by the size of the last step.
                // After that the midpoint is used, so boundaries of 1000 and 1040 give 1020;
                // Math.Round rounds halves to even, so 1020.5 becomes 1020.
                if (track.Delta >= 1)
                {
                    track.SecondBoundary = track.RepresentedTrack.Calibration;
                    var calibrationValue = Math.Round(Math.Abs(track.FirstBoundary + track.SecondBoundary) / 2d, 0);
                    calibrationValue = MathUtils.LimitToRange(calibrationValue, 0d, (double)ushort.MaxValue);

                    // A midpoint of 0 leaves Calibration unchanged, but the track is still marked
                    // calibrated.
                    if (calibrationValue != 0)
                        track.RepresentedTrack.Calibration = Convert.ToUInt16(calibrationValue);

                    track.CalibrationState = CalibrationState.Calibrated;
                }
                else
                    track.RepresentedTrack.Calibration += Convert.ToUInt16(Math.Abs(track.Increment));
            }

        }

        private async Task WriteCalibrationValues()
        {
            var data = new byte[22];

            // Every track of the target is written, not only the selected ones; track i's value
            // goes at offset i*2+1, so track 0 is at 1 and track 1 is at 3.
            _target.Tracks.Indexed((track, i) => Translator.InsertUInt16(track.RepresentedTrack.Calibration, data, i * 2 + 1));
            var frame = _target.ConfObj.Connection.CreateFrame(data, ORDER_TYPE.CONFIGURATION, 0, 0);

            // The write waits for a reply that IsConfirmationFrame accepts.
            await _target.ConfObj.Connection.ExchangeWriteAsync(frame, Common.Library.TALMERENUtils.IsConfirmationFrame, CancellationToken.None);
        }
    }
}
