/*
 * Runs configuration fetches and writes for a module view model, either for one module or, as a
 * batch, for the top of its hierarchy plus that top's direct children. Each request goes through a
 * command, then a chain of checks (target and strategies, readiness, live connection), then a
 * worker that calls Tasks with a shared progress observer. A finish handler then judges success
 * from device states, raises events and probes the link. At most one fetch and one write are
 * tracked at a time. A fetch or batch write cancels the tracked operation of its kind before
 * replacing it, while a single write requested during a running write cancels that write instead.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Delegates;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete
{
    public class ConfigurationIOViewModel : ViewModelBase
    {
        /// <summary>
        /// Used only by the finish handlers. OFFLINE objects are filtered out before the IN_SYNC
        /// test, so a device that is off does not count against success.
        /// </summary>
        private readonly Func<ConfigurationObject, bool> isNotOffline = c => c.State != DEVICE_STATE.OFFLINE;
        private readonly Func<ConfigurationObject, bool> isInSync = c => c.State == DEVICE_STATE.IN_SYNC;

        public ParameterizedAsyncRelayCommand<ModuleBaseViewModel> FetchConfigurationCommand { get; }
        public ParameterizedAsyncRelayCommand<ModuleBaseViewModel> WriteConfigurationCommand { get; }
        public ParameterizedAsyncRelayCommand<ModuleBaseViewModel> WriteAllConfigurationsCommand { get; }
        public ParameterizedAsyncRelayCommand<ModuleBaseViewModel> FetchAllConfigurationsCommand { get; }
        /// <summary>
        /// Wired to CancelOperations, which signals both tracked operations at once.
        /// </summary>
        public RelayCommand CancelAllOperationsCommand { get; }
        public RelayCommand CancelFetchOperationCommand { get; }
        public RelayCommand CancelWriteOperationCommand { get; }

        /// <summary>
        /// Set only while a run of that kind is being awaited, and replaced or cancelled by the
        /// next request of the same kind.
        /// </summary>
        private Operation _currentFetchOperation;
        private Operation _currentWriteOperation;

        /// <summary>
        /// Every fetch (or write) run, single or batch, reports through the same observer, so a
        /// batch reports each object through it one after another.
        /// </summary>
        public ProgressObserver FetchProgress { get; }
        public ProgressObserver WriteProgress { get; }

        /// <summary>
        /// Each event starts with an empty delegate so it can be raised without a null check when
        /// nobody has subscribed. All of them are raised with null event args.
        /// </summary>
        public event EventHandler OnConfigurationBeginWrite = delegate { };
        public event EventHandler OnConfigurationBeginFetch = delegate { };

        public event EventHandler OnConfigurationEndFetch = delegate { };
        public event EventHandler OnConfigurationEndWrite = delegate { };

        public event EventHandler OnConfigurationFetchFailed = delegate { };
        public event EventHandler OnConfigurationWriteFailed = delegate { };

        public event EventHandler<ModuleBaseViewModel> OnConnectionRequested = delegate { };
        public event FileOperationHandler FileOperationRequested = delegate { };

        public ConfigurationIOViewModel ()
        {
            FetchConfigurationCommand = new ParameterizedAsyncRelayCommand<ModuleBaseViewModel> (RunFetchConfigurationOperation);
            WriteConfigurationCommand = new ParameterizedAsyncRelayCommand<ModuleBaseViewModel> (StartWriteConfigurationOperation);
            FetchAllConfigurationsCommand = new ParameterizedAsyncRelayCommand<ModuleBaseViewModel> (RunFetchAllConfigurationOperation);
            WriteAllConfigurationsCommand = new ParameterizedAsyncRelayCommand<ModuleBaseViewModel> (StartWriteAllConfigurationOperation);
            CancelAllOperationsCommand = new RelayCommand (CancelOperations);
            FetchProgress = new ProgressObserver ();
            WriteProgress = new ProgressObserver ();
        }

        /// <summary>
        /// Maps an external request onto the matching command. Batch operations are sent to
        /// GetHierarchyTop of the target, so a FETCH_ALL on a child still covers the whole
        /// top-level device. The task returned by ExecuteAsync is not awaited, so this returns
        /// before the I/O finishes. Operation kinds not listed here are ignored.
        /// </summary>
        public void HandleRequest (object sender, IO_OperationRequest e)
        {
            switch (e.Operation)
            {
                case IO_OPERATION.FETCH:
                    FetchConfigurationCommand.ExecuteAsync (e.Target);
                    break;
                case IO_OPERATION.FETCH_ALL:
                    FetchAllConfigurationsCommand.ExecuteAsync (e.Target.GetHierarchyTop ());
                    break;
                case IO_OPERATION.WRITE:
                    WriteConfigurationCommand.ExecuteAsync (e.Target);
                    break;
                case IO_OPERATION.WRITE_ALL:
                    WriteAllConfigurationsCommand.ExecuteAsync (e.Target.GetHierarchyTop ());
                    break;
            }
        }

        /// <summary>
        /// This only signals the tokens. The tracked fields are cleared later by the running
        /// methods, once their awaits complete.
        /// </summary>
        private void CancelOperations ()
        {
            _currentFetchOperation?.Cancel ();
            _currentWriteOperation?.Cancel ();
        }

        #region Operations

        /// <summary>
        /// The checks run in order and stop at the first false: input and strategies, then the
        /// object's CanFetch, then a live connection check. Whichever check fails, the same status
        /// error is reported at the end, in addition to any message ValidateInput already gave.
        /// </summary>
        private async Task RunFetchAllConfigurationOperation (ModuleBaseViewModel target)
        {
            bool validated = ValidateInput (target);
            if (validated)
            {
                validated = await target.ConfObj.CanFetch ();
            }

            if (validated)
            {
                validated = await ValidateConnection (target);
            }

            if (validated)
            {
                // A fetch already running has its token cancelled before the field is overwritten,
                // so only the newest fetch is tracked.
                _currentFetchOperation?.Cancel ();
                _currentFetchOperation = new Operation (target);

                await FetchAllConfigurations (target, _currentFetchOperation.CancellationSource.Token);
                // Cleared only after the fetch, including its finish handling, has returned.
                _currentFetchOperation = null;
            }
            else
            {
                Reporter.StatusError ("Brak połączenia z urządzeniem");
            }
        }

        /// <summary>
        /// Uses the same checks and tracking as the batch fetch, but fetches only the given
        /// module's own object.
        /// </summary>
        private async Task RunFetchConfigurationOperation (ModuleBaseViewModel target)
        {
            bool validated = ValidateInput (target);
            if (validated)
            {
                validated = await target.ConfObj.CanFetch ();
            }

            if (validated)
            {
                validated = await ValidateConnection (target);
            }

            if (validated)
            {
                _currentFetchOperation?.Cancel ();
                _currentFetchOperation = new Operation (target);

                await FetchConfiguration (target, _currentFetchOperation.CancellationSource.Token);
                _currentFetchOperation = null;
            }
            else
            {
                Reporter.StatusError ("Brak połączenia z urządzeniem");
            }
        }

        /// <summary>
        /// Unlike in the fetch paths, the connection check runs here before CanWrite.
        /// </summary>
        private async Task StartWriteAllConfigurationOperation (ModuleBaseViewModel target)
        {
            bool validated = ValidateInput (target);
            if (validated)
            {
                validated = await ValidateConnection (target);
            }

            if (validated)
            {
                validated = await target.ConfObj.CanWrite ();
            }

            if (validated)
            {
                _currentWriteOperation?.Cancel ();
                _currentWriteOperation = new Operation (target);

                await WriteAllConfigurations (target, _currentWriteOperation.CancellationSource.Token);
                _currentWriteOperation = null;
            }
            else
            {
                Reporter.StatusError ("Brak połączenia z urządzeniem");
            }
        }

        /// <summary>
        /// Acts as a toggle: while a write is tracked, invoking this cancels it rather than
        /// starting another. CanWrite is asked only when no write is tracked; if it returns false,
        /// nothing is written and no message is shown. In every branch the tracked write is cleared
        /// afterwards.
        /// </summary>
        private async Task StartWriteConfigurationOperation (ModuleBaseViewModel target)
        {
            bool validated = ValidateInput (target);

            if (validated)
            {
                validated = await ValidateConnection (target);
            }

            if (validated)
            {
                if (_currentWriteOperation != null)
                {
                    _currentWriteOperation.Cancel ();
                }
                else if (await target.ConfObj.CanWrite ())
                {
                    _currentWriteOperation = new Operation (target);
                    await WriteConfigurationToDevice (target, _currentWriteOperation.CancellationSource.Token);
                }

                _currentWriteOperation = null;
            }
            else
            {
                Reporter.StatusError ("Brak połączenia z urządzeniem");
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// The token comes from a new source that nothing else holds, so CancelOperations cannot
        /// cancel this check.
        /// </summary>
        private async Task<bool> ValidateConnection (ModuleBaseViewModel e) => await Tasks.CheckConnectionAsync (e.ConfObj, new CancellationTokenSource ().Token);

        /// <summary>
        /// Returns false at once when the module or its ConfObj is null. Otherwise both strategy
        /// checks always run, so a target missing both strategies produces two status errors and
        /// two log entries before false is returned.
        /// </summary>
        private bool ValidateInput (ModuleBaseViewModel e)
        {
            bool validated = true;

            if (e?.ConfObj == null)
            {
                Reporter.StatusError ("Błąd wewnętrzny aplikacji");
                Reporter.LogError ("In ValidateInput, target vm was null or it's confObj was null", null);
                return false;
            }

            ConfigurationObject target = e.ConfObj;

            if (target.WriterStrategy == null)
            {
                Reporter.StatusError ("Błąd wewnętrzny aplikacji");
                Reporter.LogError ("In ValidateInput, " + string.Format ("target writer strategy was null, target type is {0}", target.GetType ()), null);
                validated = false;
            }

            if (target.FetcherStrategy == null)
            {
                Reporter.StatusError ("Błąd wewnętrzny aplikacji");
                Reporter.LogError ("In ValidateInput, " + string.Format ("target fetcher strategy was null, target type is {0}", target.GetType ()), null);
                validated = false;
            }

            return validated;
        }

        /// <summary>
        /// Builds the list of parent plus direct children first, raises the begin event once, then
        /// fetches each object in turn. Any object whose CanFetch is false is skipped without a
        /// message. The same token is passed to every fetch in the batch.
        /// </summary>
        private async Task FetchAllConfigurations (ModuleBaseViewModel targetParent, CancellationToken ct)
        {
            Reporter.Log (LOG_ENTRY_TYPE.INFO, "Fetch all configuration operation requested on device of type Name", null);

            var targets = GetBatchOperationTargets (targetParent.ConfObj).ToList ();

            OnConfigurationBeginFetch (this, null);
            foreach (var target in targets)
            {
                if (await target.CanFetch ())
                {
                    await Tasks.FetchConfiguration (target, FetchProgress, ct);
                }
            }

            // Finished as a batch, so the children take part in the success test.
            await HandleFetchOperationFinished (targetParent, false);
        }

        private async Task FetchConfiguration (ModuleBaseViewModel target, CancellationToken ct)
        {
            Reporter.Log (LOG_ENTRY_TYPE.INFO, "Fetch configuration operation requested on module of type Name", null);
            OnConfigurationBeginFetch (this, null);
            await Tasks.FetchConfiguration (target.ConfObj, FetchProgress, ct);
            await HandleFetchOperationFinished (target, true);
        }

        /// <summary>
        /// For a single run only the target's own object is tested; for a batch its Children are
        /// added. A run succeeds when every object that is not OFFLINE is IN_SYNC. Example: a
        /// parent IN_SYNC with one child OFFLINE and one child IN_SYNC gives success. If every
        /// object is OFFLINE, the filtered set is empty and All returns true, so that also counts
        /// as success. On success the UPDATE file request is raised before the end event.
        /// </summary>
        private async Task HandleFetchOperationFinished (ModuleBaseViewModel target, bool IsSingleOperation)
        {
            ConfigurationObject target_ConfObj = target.ConfObj;

            IEnumerable<ConfigurationObject> configurationObjects = IsSingleOperation ? Enumerable.Empty<ConfigurationObject> () : target_ConfObj.Children;
            if (configurationObjects.With (target_ConfObj).Where (isNotOffline).All (isInSync))
            {
                Reporter.Log (LOG_ENTRY_TYPE.INFO, $"Fetch configuration task finished successfully on target {target_ConfObj.Name}", null);

                FileOperationRequested (this, new FileOperationRequest (FILE_OPERATION.UPDATE, target, null));

                OnConfigurationEndFetch (this, null);
            }
            else
            {
                Reporter.Log (LOG_ENTRY_TYPE.INFO, $"Fetch configuration task failed on target {target_ConfObj.Name}", null);
                OnConfigurationFetchFailed (this, null);
            }

            // Runs after both success and failure, so a link lost mid-operation is reported either
            // way.
            await HandleEndIO (target);
        }

        /// <summary>
        /// Mirrors FetchAllConfigurations for writing, except that the begin event is raised before
        /// the target list is built and each object is gated by CanWrite.
        /// </summary>
        private async Task WriteAllConfigurations (ModuleBaseViewModel targetParent, CancellationToken ct)
        {
            Reporter.Log (LOG_ENTRY_TYPE.INFO, "Fetch configuration operation requested on module of type Name", null);

            OnConfigurationBeginWrite (this, null);
            var targets = GetBatchOperationTargets (targetParent.ConfObj).ToList ();

            foreach (var target in targets)
            {
                if (await target.CanWrite ())
                {
                    await Tasks.WriteConfiguration (target, WriteProgress, ct);
                }
            }

            await HandleWriteOperationFinished (targetParent, false);
        }

        private async Task WriteConfigurationToDevice (ModuleBaseViewModel target, CancellationToken ct)
        {
            Reporter.Log (LOG_ENTRY_TYPE.INFO, "Write configuration operation requested on module of type Name", null);

            OnConfigurationBeginWrite (this, null);
            await Tasks.WriteConfiguration (target.ConfObj, WriteProgress, ct);

            await HandleWriteOperationFinished (target, true);
        }

        /// <summary>
        /// Uses the same success rule and event order as the fetch finish handler, but raises the
        /// write events.
        /// </summary>
        private async Task HandleWriteOperationFinished (ModuleBaseViewModel target, bool IsSingleOperation)
        {
            ConfigurationObject target_ConfObj = target.ConfObj;

            IEnumerable<ConfigurationObject> configurationObjects = IsSingleOperation ? Enumerable.Empty<ConfigurationObject> () : target_ConfObj.Children;
            if (configurationObjects.With (target_ConfObj).Where (isNotOffline).All (isInSync))
            {
                Reporter.Log (LOG_ENTRY_TYPE.INFO, $"Write configuration task finished successfully on target {target_ConfObj.Name}", null);

                FileOperationRequested (this, new FileOperationRequest (FILE_OPERATION.UPDATE, target, null));

                OnConfigurationEndWrite (this, null);
            }
            else
            {
                Reporter.Log (LOG_ENTRY_TYPE.INFO, $"Write configuration task failed on target {target_ConfObj.Name}", null);
                OnConfigurationWriteFailed (this, null);
            }

            await HandleEndIO (target);
        }

        /// <summary>
        /// CanFetch serves here as the reachability probe. When it returns false, the configuration
        /// object is disabled before the loss is logged and shown.
        /// </summary>
        private async Task HandleEndIO (ModuleBaseViewModel target)
        {
            bool isConnected = await target.ConfObj.CanFetch ();
            if (!isConnected)
            {
                await target.ConfObj.Disable ();

                Reporter.LogError ("In HandleEndIO, connection has been lost during IO operation", null);
                Reporter.StatusError ("Połączenie z urządzeniem przerwane");
            }
        }

        /// <summary>
        /// Lazily yields the parent first, then its direct children only; grandchildren are not
        /// visited. Callers apply ToList, so Children is read once, before any I/O starts.
        /// </summary>
        private IEnumerable<ConfigurationObject> GetBatchOperationTargets (ConfigurationObject parent)
        {
            yield return parent;
            foreach (var child in parent.Children)
            {
                yield return child;
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs a target with the cancellation source whose token is handed to the running I/O.
    /// </summary>
    public class Operation
    {
        public ModuleBaseViewModel Target { get; }
        public CancellationTokenSource CancellationSource { get; }

        public Operation (ModuleBaseViewModel target)
        {
            Target = target;
            CancellationSource = new CancellationTokenSource ();
        }

        /// <summary>
        /// Any exception thrown while cancelling, such as one from a callback registered on the
        /// token, is logged and not passed on to the caller.
        /// </summary>
        public void Cancel ()
        {
            try
            {
                CancellationSource.Cancel ();
            }
            catch (Exception e)
            {
                Reporter.LogError ("Exception when cancelling operation in Cancel", e);
            }
        }
    }
}
