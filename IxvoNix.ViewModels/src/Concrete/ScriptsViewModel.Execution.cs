using Common.Library;
using IxvoNix.Connect.Mediums;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Scripts;
using IxvoNix.Core.DataIO.Scripts.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete
{
    /// <summary>
    /// Execution of the parsed script: the steps are queued flat (loops unrolled), run one after
    /// another on the chosen medium or one at a time, and every step's output is appended to the
    /// execution log.
    /// </summary>
    public partial class ScriptsViewModel
    {
        private const string LOG_FILE_DATE_FORMAT = "yyyy_MM_dd_HH_mm";

        /// <summary>
        /// Runs the queued steps until the queue is empty or the run is paused or stopped. A start
        /// with nothing queued begins from the first step with a cleared log.
        /// </summary>
        private async Task StartScriptExecutionAsync()
        {
            if (CurrentScript == null || ScriptState == SCRIPT_EXECUTION_STATE.RUNNING)
            {
                return;
            }

            IConnectionMedium medium = CreateMedium();
            if (medium == null)
            {
                Reporter.StatusError("Brak medium do wykonania skryptu");
                return;
            }

            if (_sequencesToRun == null || _sequencesToRun.Count == 0)
            {
                PrepareForExecution(CurrentScript);
            }

            _scriptExecutionCts = new CancellationTokenSource();
            CancellationToken ct = _scriptExecutionCts.Token;
            Queue<IRunnableSequence> queue = _sequencesToRun;
            ScriptState = SCRIPT_EXECUTION_STATE.RUNNING;

            try
            {
                await Task.Run(() =>
                {
                    while (!ct.IsCancellationRequested && queue.Count > 0)
                    {
                        RunStep(queue, medium);
                    }
                });
            }
            catch (Exception e)
            {
                AppendToLog($"Script error: {e.Message}{Environment.NewLine}");
                Reporter.LogError("Script execution failed", e);
            }

            // Pause and stop set their own state; only a run that went to the end is finished here.
            // The emptied queue makes the next start begin again from the first step.
            if (!ct.IsCancellationRequested)
            {
                ScriptState = SCRIPT_EXECUTION_STATE.STOPPED;
            }
        }

        /// <summary>
        /// The step being run finishes; the run halts before the next one and can be resumed.
        /// </summary>
        private Task PauseScriptExecutionAsync()
        {
            if (ScriptState == SCRIPT_EXECUTION_STATE.RUNNING)
            {
                _scriptExecutionCts?.TryCancel();
                ScriptState = SCRIPT_EXECUTION_STATE.PAUSED;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Halts the run; the next start begins again from the first step. The log stays shown.
        /// </summary>
        private Task StopScriptExecutionAsync()
        {
            CleanupAfterExecution();
            ScriptState = SCRIPT_EXECUTION_STATE.STOPPED;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the next queued step only and leaves the script paused after it.
        /// </summary>
        private async Task RunNextScriptCommandAsync()
        {
            if (CurrentScript == null || ScriptState == SCRIPT_EXECUTION_STATE.RUNNING)
            {
                return;
            }

            IConnectionMedium medium = CreateMedium();
            if (medium == null)
            {
                Reporter.StatusError("Brak medium do wykonania skryptu");
                return;
            }

            if (_sequencesToRun == null || _sequencesToRun.Count == 0)
            {
                PrepareForExecution(CurrentScript);
            }

            Queue<IRunnableSequence> queue = _sequencesToRun;
            try
            {
                await Task.Run(() => RunStep(queue, medium));
            }
            catch (Exception e)
            {
                AppendToLog($"Script error: {e.Message}{Environment.NewLine}");
                Reporter.LogError("Script step failed", e);
            }

            if (queue.Count == 0)
            {
                ScriptState = SCRIPT_EXECUTION_STATE.STOPPED;
            }
            else
            {
                ScriptState = SCRIPT_EXECUTION_STATE.PAUSED;
            }
        }

        /// <summary>
        /// Writes the execution log to a text file the user picks.
        /// </summary>
        private async Task SaveScriptExecutionLogToFileAsync()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = "Skrypt_" + DateTime.Now.ToString(LOG_FILE_DATE_FORMAT),
                DefaultExt = ".txt",
                Filter = "Pliki tekstowe (*.txt) | *.txt",
                AddExtension = true
            };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                await File.WriteAllTextAsync(dialog.FileName, ScriptExectutionResult ?? string.Empty);
            }
            catch (Exception e)
            {
                Reporter.StatusError("Nie udało się zapisać pliku");
                Reporter.LogError("Could not save script execution log", e);
            }
        }

        /// <summary>
        /// Queues every step of the script, loops unrolled, and clears the execution log.
        /// </summary>
        private void PrepareForExecution(Script script)
        {
            _scriptExecutionCts?.TryCancel();
            _sequencesToRun = new Queue<IRunnableSequence>(script.GetAll());
            NextSequence = _sequencesToRun.FirstOrDefault();
            ScriptExectutionResult = string.Empty;
        }

        /// <summary>
        /// Drops the queued steps and halts any run.
        /// </summary>
        private void CleanupAfterExecution()
        {
            _scriptExecutionCts?.TryCancel();
            _scriptExecutionCts = null;
            _sequencesToRun = null;
            NextSequence = null;
        }

        private void RunStep(Queue<IRunnableSequence> queue, IConnectionMedium medium)
        {
            IRunnableSequence step = queue.Dequeue();
            NextSequence = queue.Count > 0 ? queue.Peek() : null;
            AppendToLog(step.Run(medium));
        }

        private void AppendToLog(string text)
        {
            ScriptExectutionResult = (ScriptExectutionResult ?? string.Empty) + text;
        }
    }
}
