/*
 * Parses script text into a runnable script, keeps the queue of sequences, the execution state and
 * the connection medium for a run, and exposes async commands that drive that run. The class
 * watches its own PropertyChanged: each change to ScriptContentToParse triggers a reparse that
 * either prepares the new script and sets NOT_STARTED, or clears everything and sets NO_SCRIPT.
 * CreateMedium picks the medium for a run, with the script's own medium info taking precedence
 * over the user's selection.
 */
using IxvoNix.Connect.Mediums;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Scripts;
using IxvoNix.Core.DataIO.Scripts.Interfaces;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace IxvoNix.ViewModels.Concrete
{
    public partial class ScriptsViewModel : ViewModelBase
    {
        private string scriptContentToParse;
        private Script currentScript;
        private IRunnableSequence nextSequence;
        private string scriptExectutionResult;
        private SCRIPT_EXECUTION_STATE scriptState;
        private List<IConnectionMedium> availableMediums;
        private IConnectionMedium selectedMedium;

        public string ScriptContentToParse
        {
            get => scriptContentToParse;
            set => SetProperty(ref scriptContentToParse, value);
        }

        public Script CurrentScript { get => currentScript; set => SetProperty(ref currentScript, value); }
        public IRunnableSequence NextSequence { get => nextSequence; set => SetProperty(ref nextSequence, value); }
        public string ScriptExectutionResult { get => scriptExectutionResult; set => SetProperty(ref scriptExectutionResult, value); }
        public SCRIPT_EXECUTION_STATE ScriptState { get => scriptState; set => SetProperty(ref scriptState, value); }
        /// <summary>
        /// Assigning a new list raises change notification, but adding to or removing from the
        /// existing List does not.
        /// </summary>
        public List<IConnectionMedium> AvailableMediums { get => availableMediums; set => SetProperty(ref availableMediums, value); }
        public IConnectionMedium SelectedMedium { get => selectedMedium; set => SetProperty(ref selectedMedium, value); }

        public AsyncRelayCommand StartScriptExecutionCommand { get; }
        public AsyncRelayCommand PauseScriptExecutionCommand { get; }
        public AsyncRelayCommand StopScriptExecutionCommand { get; }
        public AsyncRelayCommand SaveScriptExecutionLogToFileCommand { get; }
        public AsyncRelayCommand RunNextScriptCommandCommand { get; }

        private Queue<IRunnableSequence> _sequencesToRun;
        /// <summary>
        /// The constructor does not set this, so it stays null until another method of this class
        /// assigns it.
        /// </summary>
        private CancellationTokenSource _scriptExecutionCts;

        public ScriptsViewModel()
        {
            StartScriptExecutionCommand = new AsyncRelayCommand(StartScriptExecutionAsync);
            PauseScriptExecutionCommand = new AsyncRelayCommand(PauseScriptExecutionAsync);
            StopScriptExecutionCommand = new AsyncRelayCommand(StopScriptExecutionAsync);
            SaveScriptExecutionLogToFileCommand = new AsyncRelayCommand(SaveScriptExecutionLogToFileAsync);
            RunNextScriptCommandCommand = new AsyncRelayCommand(RunNextScriptCommandAsync);

            // The factory's mediums are copied into a new list, and FirstOrDefault yields null
            // when the factory returns none; CreateMedium handles that null.
            AvailableMediums = new List<IConnectionMedium>(MediumFactory.GetMediums());
            SelectedMedium = AvailableMediums.FirstOrDefault();
            // Subscribing to its own event means every ScriptContentToParse change passed through
            // SetProperty reaches the handler below, including changes made from code.
            this.PropertyChanged += ScriptsViewModel_PropertyChanged;
        }

        private void ScriptsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is matched as a literal string, so renaming the property without updating
            // this string would silently stop reparsing.
            if (e.PropertyName == "ScriptContentToParse")
            {
                // On success the new script replaces the old one and the queue is rebuilt before
                // the state goes to NOT_STARTED, so it is only set once the script is ready to run.
                if (Script.TryParse(ScriptContentToParse, out var newScript))
                {
                    CurrentScript = newScript;
                    PrepareForExecution(CurrentScript);
                    ScriptState = SCRIPT_EXECUTION_STATE.NOT_STARTED;
                }
                else
                {
                    // Script inválido - limpar foco e estado
                    CurrentScript = null;
                    // A failed parse drops the script and the prepared run state, then returns to
                    // NO_SCRIPT so nothing stale can be started.
                    CleanupAfterExecution();
                    ScriptState = SCRIPT_EXECUTION_STATE.NO_SCRIPT;
                }
            }
        }

        /// <summary>
        /// CurrentScript must be non-null here, since MediumInfo is read without a check. A script
        /// with MediumInfo gets a newly created medium, otherwise the selected instance itself is
        /// returned, and null means neither is available.
        /// </summary>
        private IConnectionMedium CreateMedium()
        {
            if (CurrentScript.MediumInfo != null)
            {
                return MediumFactory.CreateMedium(DeviceConnection.CreateRequest(CurrentScript.MediumInfo));
            }
            else if (SelectedMedium != null)
            {
                return SelectedMedium;
            }
            return null;
        }
    }
}
