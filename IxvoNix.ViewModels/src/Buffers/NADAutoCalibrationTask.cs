/*
 * Runs an iterative auto-calibration for a NAD module. It resets every track and picks those whose
 * first harmonic is above a minimum. It then repeatedly steps each picked track's Calibration
 * toward a reference reading, writes all values in one frame, and refetches buffers until every
 * picked track is Calibrated. Get only builds the task, so the caller must start it or run it
 * synchronously. A wrong target type and failed writes are reported through status and log instead
 * of escaping the task.
 */
using Common.Library;
using IxvoNix.Connect;
using IxvoNix.Connect.Protocols.TALMEREN;
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MAI.NAD;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Buffers
{
    public class NADAutoCalibrationTask
    {
        /// <summary>
        /// Tracks whose FirstHarmonic is 2 or less stay NotCalibrated and are never stepped or
        /// counted in the progress.
        /// </summary>
        private static readonly ushort MIN_MEASURE_VALUE = 2;

        public static Task Get(ModuleBaseViewModel target, int ReferenceVaulue, CancellationToken ct)
        {
            return new Task(() =>
            {
                try
                {
                    // This is caught by the ArgumentException handler below, which reports an
                    // internal error.
                    if (!(target is NADViewModel))
                    {
                        throw new ArgumentException();
                    }
                    if (!target.ConfObj.CanWrite() || !target.ConfObj.CanRead())
                    {
                        Reporter.Status(target, Reporter.STATUS.IDLE_NODEVICE, "Błąd połączenia z urządzeniem");
                        Reporter.Log(target, Reporter.TYPE.ERROR, "NADAutoCalibrationTask: Target cannot write or read");
                        return;
                    }

                    var source = target as NADViewModel;

                    source.CalibrationProgess = 0;
                    var trackCount = 0;


                    // The fetch runs on this thread and finishes before any track is reset or
                    // picked.
                    FetchBuffersTask.Get(target, ct).RunSynchronously();
                    
                    // Every track, picked or not, is reset, so no stage or boundary from an
                    // earlier run survives.
                    foreach (var track in source.Tracks)
                    {
                        track.CalibrationState = CalibrationState.NotCalibrated;
                        track.FirstBoundary = 0;
                        track.SecondBoundary = 0;
                    }

                    var measuredTracks = source.Tracks.Where(track => track.FirstHarmonic > MIN_MEASURE_VALUE).ToList();
                    foreach (var track in measuredTracks)
                    {
                        track.CalibrationState = CalibrationState.FirstStage;
                    }
                    // With no picked tracks, Any is false at once, so nothing is written and
                    // progress stays 0. Otherwise each pass steps the tracks, writes, refetches
                    // and waits 80 ms.
                    while (measuredTracks.Any(t => t.CalibrationState != CalibrationState.Calibrated))
                    {
                        foreach (var track in measuredTracks)
                        {
                            var measuredValue = track.FirstHarmonic;
                            track.Delta = Math.Abs(ReferenceVaulue - measuredValue);
                            if (track.CalibrationState == CalibrationState.FirstStage)
                            {
                                // The step grows with the distance from the reference. A Delta of
                                // 100 gives 1 + 61.2 + 8.1854 = 70.3854, rounded to 70, and a
                                // Delta of 0 still gives 8.
                                var unit = (int)Math.Round(0.0001 * Math.Pow(track.Delta, 2) + 0.612 * track.Delta + 8.1854);
                                unit = MathUtils.LimitToRange(unit, 0, 65535);
                                // Increment keeps the sign of the last step, so the second stage
                                // can go on moving in the same direction.
                                if (measuredValue > ReferenceVaulue)
                                {
                                    track.Increment = -unit;
                                    // The step is subtracted and the result is held at 0 or above.
                                    track.RepresentedTrack.Calibration = (ushort)Math.Max(track.RepresentedTrack.Calibration + track.Increment, 0);
                                }
                                else if (measuredValue < ReferenceVaulue)
                                {
                                    track.Increment = unit;
                                    track.RepresentedTrack.Calibration += (ushort)track.Increment;
                                }
                                else
                                {
                                    // FirstBoundary records the value at which the reading first
                                    // equalled the reference.
                                    track.CalibrationState = CalibrationState.SecondStage;
                                    track.FirstBoundary = track.RepresentedTrack.Calibration;
                                }
                            }
                            else if (track.CalibrationState == CalibrationState.SecondStage)
                            {
                                // While the reading still equals the reference, the else branch
                                // keeps stepping. The first pass where it differs by 1 or more
                                // gives the second boundary.
                                if (track.Delta >= 1)
                                {
                                    track.SecondBoundary = track.RepresentedTrack.Calibration;
                                    // The final value is the midpoint, with .5 rounded to even.
                                    // Boundaries 1000 and 1010 give 1005, and 1000 and 1011 give
                                    // 1005.5, which rounds to 1006.
                                    var calibrationValue = (ushort)MathUtils.LimitToRange(Math.Round(Math.Abs(track.FirstBoundary + track.SecondBoundary) / 2.0, 0), 0, 65535);
                                    // A midpoint of 0 leaves Calibration at the second boundary.
                                    if (calibrationValue != 0)
                                    {
                                        track.RepresentedTrack.Calibration = calibrationValue;
                                    }
                                    track.CalibrationState = CalibrationState.Calibrated;
                                    trackCount++;
                                    // Progress is the share of picked tracks finished, so 3 of 4
                                    // gives 75.
                                    source.CalibrationProgess = (int)Math.Round((double)trackCount / measuredTracks.Count * 100, 0);
                                }
                                else
                                {
                                    // The reading still matches, so the value moves again by the
                                    // last first-stage step and is kept at 0 or above.
                                    track.RepresentedTrack.Calibration = (ushort)Math.Max(track.RepresentedTrack.Calibration + track.Increment, 0);
                                }
                            }
                        }

                        // Byte 0 stays 0. Track i goes into bytes 2i+1 (low) and 2i+2 (high), so
                        // 0x1234 on track 0 gives data[1]=0x34 and data[2]=0x12. There is room for
                        // ten tracks, and byte 21 is unused.
                        var data = new byte[22];

                        // All tracks are written, including those left out of calibration, with
                        // their current values.
                        for (var i = 0; i < source.Tracks.Count; i++)
                        {
                            data[i * 2 + 2] = Convert.ToByte((source.Tracks[i].RepresentedTrack.Calibration >> 8) & 255);
                            data[i * 2 + 1] = Convert.ToByte((source.Tracks[i].RepresentedTrack.Calibration >> 0) & 255);
                        }
                        var order = source.ConfObj.Connection.CreateFrame(data, ORDERTYPE.UZG_GEN_ANALOG_V, 0);
                        if (!Write(source.ConfObj, order, ct))
                        {
                            // A failed write is signalled with this exception type and handled by
                            // the first catch below.
                            throw new ArgumentNullException();
                        }
                        // Buffers are fetched again after each write, before the next pass reads
                        // FirstHarmonic.
                        FetchBuffersTask.Get(target, ct).RunSynchronously();
                        Reporter.Status(target, Reporter.STATUS.BUSY, "Autokalibracja w toku...");
                        Thread.Sleep(80);
                    }
                }
                catch (ArgumentNullException)
                {
                    // ArgumentNullException derives from ArgumentException, so this handler has to
                    // come first for write failures to be told apart from a wrong target.
                    Reporter.Status(target, Reporter.STATUS.IDLE_NODEVICE, "Nie udało się zapisać konfiguracji");
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Autocalibration failed to write calibrtion values to module");
                }
                catch (ArgumentException)
                {
                    Reporter.Status(target, Reporter.STATUS.IDLE_NODEVICE, "Błąd wewnętrzny aplikacji");
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Target in autocalibration task was not NAD");
                }
                catch (System.InvalidOperationException)
                {
                    // This is reported with the same texts as a wrong target type.
                    Reporter.Status(target, Reporter.STATUS.IDLE_NODEVICE, "Błąd wewnętrzny aplikacji");
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Target in autocalibration task was not NAD");
                }
            }, ct);
        }

        /// <summary>
        /// Sends one frame. An attempt counts as successful only when every reply byte after the
        /// first seven is 0xD5.
        /// </summary>
        private static bool Write(ConfigurationObject obj, byte[] order, CancellationToken ct)
        {
            var success = false;
            // There are up to three attempts. A timeout, a TALMEREN error or a non-matching reply
            // moves on to the next attempt, and false is returned after the third.
            for (var i = 0; i < 3; i++)
            {
                try
                {
                    // Cancellation is checked before each attempt and is not caught here.
                    ct.ThrowIfCancellationRequested();
                    var response = obj.Connection.Exchange(order, REQUESTTYPE.BLOCK);
                    var data = response?.Skip(7).ToArray();
                    // A null reply fails the attempt. A reply of seven bytes or fewer leaves an
                    // empty array, for which All returns true.
                    if (data != null && data.All(x => x == 0xD5))
                    {
                        success = true;
                        break;
                    }
                }
                catch (TimeoutException e)
                {
                    // Timeouts only update the status, while TALMEREN errors are also logged.
                    Reporter.Status(obj, Reporter.STATUS.IDLE_NODEVICE, e.Message);
                }
                catch (TALMERENException e)
                {
                    Reporter.Status(obj, Reporter.STATUS.IDLE_NODEVICE, e.Message);
                    Reporter.Log(obj, Reporter.TYPE.ERROR, e.Message);
                }
            }
            return success;
        }
    }
}
