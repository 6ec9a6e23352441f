using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete
{
    public class BufferManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// Define the amount of no reads to the buffer needed before placefully checking device connectivity.
        /// </summary>
        private const int READS_BETWEEN_CONNECTION_CHECKS = 0;
        private const int BUFFER_READ_RETRY_TIME_MIN = 2;
        private BUFFER_READ_STATUS status;
        private int _observationsFromLastConnectionCheck = 0;
        MLGViewModel _currentDevice = null; //It is necessary to store current mlg, before method for star/stop observing will be designed.
        private CancellationTokenSource _buffersReadCts;

        public BUFFER_READ_STATUS Status { get => status; set => SetProperty(ref status, value); }
        public RelayCommand ToggleBuffersCommand { get; set; }

        public BufferManagerViewModel()
        {
            ToggleBuffersCommand = new RelayCommand(ToggleObserving);
            // This matches the initial _currentBufferReadStatus, so the loop's first FAILURE
            // report raises no extra notification.
            Status = BUFFER_READ_STATUS.ERROR;
            // The loop is started off the calling thread so the constructor returns immediately.
            Task.Run(StartObservation);
        }

        private async Task StartObservation()
        {
            (await Task.Factory.StartNew(ObserveBuffers, TaskCreationOptions.LongRunning))
                .ContinueWith(async t =>
                {
                    Reporter.LogError("Observation buffer task ended with exception", t.Exception);
                    await StartObservation();
                }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Store observed mlg. Also should react to initializing when mlg is connected or is disconnected.
        /// </summary>
        public void DeviceChanged(object sender, ModuleBaseViewModel nextDevice)
        {
            // A device that is not an MLGViewModel sets this to null, which the loop reports as
            // DISABLED.
            _currentDevice = nextDevice as MLGViewModel;
        }

        /// <summary>
        /// Observing will not be mixed with starting communication to mlg, because after calling it is ended for a short while,
        /// or don't even need blocking after hidden refactor.
        /// </summary>
        public void StartObserving(object sender, EventArgs e)
        {
            _currentDevice?.ToggleBlockObservers(false);
        }

        /// <summary>
        /// Unfortunatele observing must be blocked when user gives impression of not wanting to observing.
        /// </summary>
        public void StopObserving(object sender, EventArgs e)
        {
            // The observers are blocked first, then the running read pass is cancelled so the loop
            // notices the change quickly.
            _currentDevice?.ToggleBlockObservers(true);
            // Forcing exit after delay read
            _buffersReadCts?.TryCancel();
        }

        private void ToggleObserving()
        {
            // Cancelling cuts the current pass short so the new flag is seen on the next
            // iteration.
            _bufferObservingEnabled = !_bufferObservingEnabled;
            // Forcing exit after delay read
            _buffersReadCts?.TryCancel();
        }

        /// <summary>
        /// This method should be called only when some observer had restarted and entered some periodic request.
        /// Provided method will wait for some time  and then send new restart request to same observers that sent some request in the past.
        /// </summary>
        /// <param name="viewModel"></param>
        private void ScheduleBufferRetryRequest(ModuleBaseViewModel viewModel)
        {
            // This is not awaited. Each faulted read pass schedules another retry, and after two
            // minutes only observers that are still faulted get restarted.
            Task.Delay(TimeSpan.FromMinutes(BUFFER_READ_RETRY_TIME_MIN))
                .ContinueWith(t =>
                {
                    foreach (var observer in viewModel.GetComponents<IObserver>())
                    {
                        if (observer.IsFaulted)
                            observer.Restart();
                    }
                });
        }

        /// <summary>
        /// This task should run forever and should handle following situations:
        /// - should read device buffers when observing is started
        /// - should react on user impression to change observing status
        /// - should react on failure reading
        /// - should initiate connection check
        /// The general flow is:
        /// 1) Check conditions to observe - viewModel isn't null and _bufferObserverd is set true.
        /// 2) Check if any observer isActive. When next failure will appear, then should appear timer to request data again after 2 min.
        /// 3) Check if any observer is Faulted. When true, then scheduling retry is called. When false, then do nothing.
        /// 4) In the case when noone observer was active, then set buffer status to failure. No further actions was taken because all
        /// observers are already restarting by their failure heartbeat.
        /// Additionally, when certain amount of observations was passed or observation is being restarted,
        /// a connection check is being performed.
        /// </summary>
        /// <returns></returns>
        private async Task ObserveBuffers()
        {
            while (true)
            {
                // A disabled flag or no device both lead to DISABLED, polled every 200 ms.
                if (_bufferObservingEnabled && _currentDevice != null)
                {
                    if (_currentDevice.GetObservables().Any(isAnyObserverActive))
                    {
                        if (await _currentDevice.ConfObj.CanRead())
                        {
                            // A fresh source for each read pass means a toggle or stop cancels
                            // only the pass in progress, not later ones.
                            _buffersReadCts = new CancellationTokenSource();
                            ChangeBufferReadStatus(BUFFER_READ_STATUS.OPERATIONAL);
                            // Virtual modules are excluded from buffer reads.
                            foreach (var observable in _currentDevice.GetObservables().Where(isNotVirtualModule))
                            {
                                await ModuleTasks.ReadBuffers(observable, _buffersReadCts.Token);

                                if (isAnyObserverFaulted(observable))
                                {
                                    //There is already a restart request, so additional observer reinitializing is only for prevention (or not every module has properly designed observable part).
                                    ScheduleBufferRetryRequest(observable);
                                }
                            }

                            // The counter is post-incremented before the compare, so with
                            // READS_BETWEEN_CONNECTION_CHECKS at 0 the first pass compares 0 > 0
                            // (no check, counter becomes 1) and the next compares 1 > 0 (check,
                            // reset to 0). That gives one connection check every second read pass.
                            if (_observationsFromLastConnectionCheck++ > READS_BETWEEN_CONNECTION_CHECKS)
                            {
                                // _currentDevice can be replaced by DeviceChanged while the reads
                                // are awaited, so it is tested again. On null the loop reports
                                // FAILURE and continues at once, skipping the 100 ms delay below.
                                if (_currentDevice != null)
                                    await _currentDevice.ConfObj.CheckConnectionAsync(CancellationToken.None);
                                else
                                {
                                    ChangeBufferReadStatus(BUFFER_READ_STATUS.ERROR);
                                    continue;
                                }

                                _observationsFromLastConnectionCheck = 0;
                            }

                            await Task.Delay(20); // Provide opportunity to quickly cancel next observation read, cheap way to do it.
                        }
                        else
                        {
                            // When the device cannot be read, a reconnect is tried. Only a failed
                            // reconnect reports FAILURE and waits 15 s before the next attempt.
                            if (!await CheckAndRetryConnectionAsync(_currentDevice.ConfObj, CancellationToken.None))
                            {
                                ChangeBufferReadStatus(BUFFER_READ_STATUS.ERROR);
                                await Task.Delay(15000);
                            }
                        }
                    }
                    else
                    {
                        // No module has an active observer, so nothing is read this pass.
                        ChangeBufferReadStatus(BUFFER_READ_STATUS.ERROR);
                    }

                    // This is the pause between read passes while observing is enabled.
                    await Task.Delay(100);
                }
                else
                {
                    ChangeBufferReadStatus(BUFFER_READ_STATUS.DISABLED);
                    await Task.Delay(200);
                }
            }
        }

        /// <summary>
        /// Opens the link of the device again (the whole hierarchy is enabled) and pings it; true
        /// only when the device answers.
        /// </summary>
        private static async Task<bool> CheckAndRetryConnectionAsync(ConfigurationObject confObj, CancellationToken ct)
        {
            ConfigurationObject top = confObj.GetHierarchyTop();
            return await top.Enable() && await top.CheckConnectionAsync(ct);
        }

        private void ChangeBufferReadStatus(BUFFER_READ_STATUS nextStatus)
        {
            // The loop calls this on every pass, so change notification is raised only when the
            // status really changes.
            if (nextStatus != _currentBufferReadStatus)
            {
                _currentBufferReadStatus = nextStatus;
                Status = nextStatus;
            }
        }

        private bool _bufferObservingEnabled = true;
        private BUFFER_READ_STATUS _currentBufferReadStatus = BUFFER_READ_STATUS.ERROR;
        private readonly Func<IObserver, bool> isFaulted = (x) => x.IsFaulted;
        private readonly Func<ModuleBaseViewModel, bool> isNotVirtualModule = (x) => !x.ConfObj.IsVirtual;
        private readonly Func<ModuleBaseViewModel, bool> isAnyObserverActive = (x) => x.GetComponents<IObserver>().Any(y => y.IsActive);
        private readonly Func<ModuleBaseViewModel, bool> isAnyObserverFaulted = (x) => x.GetComponents<IObserver>().Any(y => y.IsFaulted);
        private readonly Func<ModuleBaseViewModel, bool> areAllObserversFaulted = (x) => x.GetComponents<IObserver>().Any(y => y.IsFaulted);
    }
}
