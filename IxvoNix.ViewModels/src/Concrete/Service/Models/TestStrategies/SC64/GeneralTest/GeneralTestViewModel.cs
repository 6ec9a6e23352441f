/*
 * Runs a two-part hardware test that checks relay outputs on SOLVATIX modules against inputs on
 * MWE modules, all children of one parent module view model. Each SOLVATIX track is paired with
 * the MWE track of the same index in the module of the same rank, forming a TrackSignal. Both
 * tests walk the Tracks collection built in the constructor. The first test closes one relay at a
 * time through the state changer service, refreshes module buffers, and reads states to confirm
 * that the relay and only the expected input follow it. The second test is operator-paced: each
 * ProceedWithSecondTest call checks every input against the voltage range the operator has set and
 * advances _secondTestStage, and FinishSecondTest resets it. Results go to each signal's State and
 * Message and to ConsoleLines, which is built from fragments collected in _lineText.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest
{
    public class GeneralTestViewModel : ViewModelBase
    {
        private const int SEND_INDUCE_POSITION = 2;
        private const int SEND_CLEAR_POSITION = 3;
        /// <summary>
        /// Caps how many modules of each type enter the test, and is also the number of tracks read
        /// from each paired module, so every paired module must expose at least 8 tracks.
        /// TestConnection warns when the actual child count of either type differs from it.
        /// </summary>
        private const int NUMBER_OF_MODULES = 8;

        /// <summary>
        /// Wait in milliseconds after closing relays, before their state is read back. DELAY_SHORT
        /// is used after opening a relay, before the dropped input is read.
        /// </summary>
        private const int DELAY_LONG = 550;
        private const int DELAY_SHORT = 120;

        /// <summary>
        /// ZERO means no second test is under way. FIRST to THIRD name the check that the next
        /// ProceedWithSecondTest call will run.
        /// </summary>
        private enum SECOND_TEST_STAGE
        {
            ZERO,
            FIRST,
            SECOND,
            THIRD
        }

        /// <summary>
        /// Written only by TestConnection. It is set at the start and cleared when any module fails
        /// to answer.
        /// </summary>
        public bool CanRunTests
        {
            get { return canRunTests; }
            set { SetProperty(ref canRunTests, value); }
        }
        /// <summary>
        /// True from CarryOutSecondTest until FinishSecondTest, which includes the pauses while the
        /// operator changes the voltage range.
        /// </summary>
        public bool SecondTestInProgress
        {
            get { return secondTestInProgress; }
            set { SetProperty(ref secondTestInProgress, value); }
        }
        /// <summary>
        /// True only while the full first test runs. A single-signal run through
        /// SingleFirstTestCommand does not set it.
        /// </summary>
        public bool FirstTestStageRunning
        {
            get { return firstTestStageRunning; }
            set { SetProperty(ref firstTestStageRunning, value); }
        }
        /// <summary>
        /// True only while one ProceedWithSecondTest call is executing, so it is off again during
        /// the operator pauses between stages.
        /// </summary>
        public bool SecondTestStageRunning
        {
            get { return secondTestStageRunning; }
            set { SetProperty(ref secondTestStageRunning, value); }
        }
        /// <summary>
        /// Prompt naming the voltage range to set before the next stage. It is emptied when the
        /// second test finishes or is cancelled.
        /// </summary>
        public string SecondTestInfo
        {
            get { return secondTestInfo; }
            set { SetProperty(ref secondTestInfo, value); }
        }
        public SafeObservableCollection<TrackSignal> Tracks
        {
            get { return tracks; }
            set { SetProperty(ref tracks, value); }
        }
        public SafeObservableCollection<ConsoleLine> ConsoleLines
        {
            get { return consoleLines; }
            set { SetProperty(ref consoleLines, value); }
        }


        public AsyncRelayCommand TestConnectionCommand { get; }
        public AsyncRelayCommand CarryOutFirstTestCommand { get; }
        public RelayCommand CarryOutSecondTestCommand { get; }
        public ParameterizedAsyncRelayCommand<TrackSignal> SingleFirstTestCommand { get; }

        public AsyncRelayCommand ProceedWithSecondTestCommand { get; }
        public RelayCommand CancelSecondTestCommand { get; }
        public RelayCommand CancelFirstTestCommand { get; }
        public RelayCommand OpenAllRelaysCommand { get; }
        public RelayCommand CloseAllRelaysCommand { get; }


        // widoczność elementów charakterystycznych dla I cyklu testowego
        private bool canRunTests;
        // widoczność elementów charakterystycznych dla II cyklu testowego
        private bool secondTestInProgress;
        private bool firstTestStageRunning;
        private bool secondTestStageRunning;
        private string secondTestInfo = string.Empty;
        /// <summary>
        /// Pending console text built by ConsoleWrite and emitted as one line by ConsoleWriteLine
        /// or ConsoleAddLine. It starts null, which string concatenation treats as empty.
        /// </summary>
        private string _lineText;
        private SafeObservableCollection<TrackSignal> tracks = new SafeObservableCollection<TrackSignal>();
        private SafeObservableCollection<ConsoleLine> consoleLines = new SafeObservableCollection<ConsoleLine>();
        private SECOND_TEST_STAGE _secondTestStage;
        private CancellationTokenSource _secondTestCts; // w celu przerwania cyki akwizycji i zatrzymania testu
        private readonly ModuleBaseViewModel _parentViewModel;
        private readonly MLGBase _concreteParentConfObj;
        private CancellationTokenSource _firstTestCts; // do przerwania I etapu
        /// <summary>
        /// Switches relays for one TrackSignal or for a collection of them. A true target closes
        /// relays and false opens them, which is what the checks after each call expect.
        /// </summary>
        private readonly IStateChangerService _stateChanger;

        public GeneralTestViewModel(ModuleBaseViewModel viewModel)
        {
            _parentViewModel = viewModel;
            // The cast yields null when the parent's ConfObj is not an MLGBase. The result is used
            // only to create the state changer.
            _concreteParentConfObj = _parentViewModel.ConfObj as MLGBase;

            _stateChanger = ChangerServiceFactory.Create(_concreteParentConfObj);
            // Tracks is assigned only here. Both tests and the open/close-all commands work on
            // this set of pairs.
            Tracks = new SafeObservableCollection<TrackSignal>(GatherTrackSignals());

            TestConnectionCommand = new AsyncRelayCommand(TestConnection);
            CarryOutFirstTestCommand = new AsyncRelayCommand(CarryOutFirstTest);
            CarryOutSecondTestCommand = new RelayCommand(CarryOutSecondTest, null);
            ProceedWithSecondTestCommand = new AsyncRelayCommand(ProceedWithSecondTest, null);
            CancelSecondTestCommand = new RelayCommand(FinishSecondTest, null);
            CancelFirstTestCommand = new RelayCommand(FinishFirstTest, null);
            // The command returns before any relay switches, because the work is handed to a pool
            // thread by Task.Run.
            OpenAllRelaysCommand = new RelayCommand(() => Task.Run(() => ChangeAllRelaysAndRefreshBuffers(false)), null);
            CloseAllRelaysCommand = new RelayCommand(() => Task.Run(() => ChangeAllRelaysAndRefreshBuffers(true)), null);
            SingleFirstTestCommand = new ParameterizedAsyncRelayCommand<TrackSignal>(TestSingleSignalFirstStage);
        }


        #region Common methods

        private IEnumerable<TrackSignal> GatherTrackSignals()
        {
            // At most NUMBER_OF_MODULES of each module type are paired, in the order
            // FindChildrenOfType returns them. The i-th SOLVATIX drives the i-th MWE, so changing that
            // order re-pairs relays with inputs.
            var solvatixModules = _parentViewModel.FindChildrenOfType<SOLVATIXViewModel>().Take(NUMBER_OF_MODULES).Cast<SOLVATIXViewModel>().ToList();
            var mweModules = _parentViewModel.FindChildrenOfType<MWEViewModel>().Take(NUMBER_OF_MODULES).Cast<MWEViewModel>().ToList();

            // Surplus modules of either type are left out. With 8 SOLVATIX and 7 MWE, 7 pairs give 56
            // signals.
            int numberOfPairs = Math.Min(solvatixModules.Count, mweModules.Count);

            // Signals are ordered pair by pair, then track by track. For example, zero-based pair
            // 1, track 2 becomes item 8 + 2 = 10, and the first test runs them in this order.
            for (int i = 0; i < numberOfPairs; i++)
            {
                for (int j = 0; j < NUMBER_OF_MODULES; j++)
                {
                    // Every signal starts as OUTPUT_LOW, the same state the tests reset signals to
                    // before running.
                    yield return new TrackSignal
                    {
                        MWETrack = mweModules[i].Tracks[j],
                        SOLVATIXTrack = solvatixModules[i].Tracks[j],
                        State = TRACK_TEST_STATE.OUTPUT_LOW
                    };
                }
            }
        }

        /// <summary>
        /// Ends with CanRunTests true only if every module from GatherAllModules answered a WHO_IS
        /// request. ConsoleLines is cleared first, so only this run's results are shown.
        /// </summary>
        private async Task TestConnection()
        {
            ConsoleLines.Clear();
            CanRunTests = true;

            foreach (var item in GatherAllModules(_parentViewModel))
            {
                // Drops any unflushed fragment, so each module's result starts on a fresh console
                // line.
                ConsoleLineClear();
                ConsoleWrite($"Sprawdzanie połączenia z modułem {item.ConfObj.Name} - ");
                bool connected = await TestConnectionWithModule(item);
                if (connected)
                {
                    ConsoleWrite("Komunikacja OK");
                    ConsoleAddLine(LINE_TYPE.INFO);
                }
                else
                {
                    ConsoleWrite("BŁĄD KOMUNIKACJI");
                    ConsoleAddLine(LINE_TYPE.ERROR);
                    CanRunTests = false;
                }
            }

            //sprawdzenie ilości modułów

            if (_parentViewModel.FindChildrenOfType<MWEViewModel>().Count != NUMBER_OF_MODULES)
            {
                ConsoleWrite($"Niewłaściwa ilość modułów MWE");
                ConsoleAddLine(LINE_TYPE.WARNING);
            }

            if (_parentViewModel.FindChildrenOfType<SOLVATIXViewModel>().Count != NUMBER_OF_MODULES)
            {
                ConsoleWrite($"Niewłaściwa ilość modułów SOLVATIX");
                ConsoleAddLine(LINE_TYPE.WARNING);
            }
        }

        /// <summary>
        /// Returns true when the WHO_IS exchange gives any non-null reply within up to 5 tries. A
        /// null reply gives false, and so does any exception, including one raised while building
        /// the frame.
        /// </summary>
        private async Task<bool> TestConnectionWithModule(ModuleBaseViewModel module)
        {
            try
            {
                var ConfObj = module.ConfObj;
                var orderFrame = ConfObj.Connection.CreateFrame(null, QUESTION_TYPE.SERIAL, 0, 0);

                var readBytes = await ConfObj.Connection.ExchangeReadAsync(
                    orderFrame,
                    REQUEST_TYPE.WHO_IS,
                    CancellationToken.None,
                    numberOfTries: 5
                );

                return readBytes != null;
            }
            catch
            {
                return false;
            }
        }

        #endregion


        #region First - Tests methods

        /// <summary>
        /// Opens every relay in Tracks, resets all signals, tests each signal in turn with one
        /// shared cancellation token, then reports the number of failures.
        /// </summary>
        private async Task CarryOutFirstTest()
        {
            ConsoleLines.Clear();

            // Abandons any second test that is waiting for the operator and resets its stage to
            // ZERO before relays are switched here.
            FinishSecondTest();
            // A fresh source for each run. FinishFirstTest cancels whichever source is current.
            _firstTestCts = new CancellationTokenSource();

            try
            {
                FirstTestStageRunning = true;
                // Every relay starts open, because the per-signal close check fails when any other
                // relay in the same SOLVATIX module reads closed.
                await _stateChanger.Change(Tracks, false);

                foreach (var item in Tracks)
                {
                    item.Message = string.Empty;
                    item.State = TRACK_TEST_STATE.OUTPUT_LOW;
                }

                //trwa test
                foreach (var item in Tracks)
                {
                    item.Message = string.Empty;
                    item.State = TRACK_TEST_STATE.UNDER_TEST;
                    // Signals run strictly one after another, because each check reads
                    // whole-module states. On cancellation an OperationCanceledException leaves
                    // this loop: the summary line is skipped, the current signal stays UNDER_TEST
                    // and later signals stay OUTPUT_LOW.
                    await TestSignalFirstStage(item, _firstTestCts.Token);
                }

                // Only TEST_FAILED counts. Two failures among 56 signals give an ERROR line with
                // count 2, and zero failures give an INFO line.
                int numberOfError = Tracks.Count(x => x.State == TRACK_TEST_STATE.TEST_FAILED);
                ConsoleWriteLine($"Test I zakończony, ilość błędów: {numberOfError}",
                    numberOfError > 0 ? LINE_TYPE.ERROR : LINE_TYPE.INFO);
            }
            finally
            {
                // Cleared even when cancellation or a failed exchange ends the run early.
                FirstTestStageRunning = false;
            }
        }

        /// <summary>
        /// Sequence for one signal: close its relay and verify it, verify the MWE input went active
        /// alone, open the relay, wait, then verify the input dropped. The signal fails when the
        /// close, active or inactive check fails. Each failing check appends its own reason to
        /// Message, so one signal can carry several reasons. Cancellation is checked only between
        /// steps, so a hardware step already under way finishes first. A cancel after the close
        /// step leaves that relay as the close step set it.
        /// </summary>
        private async Task TestSignalFirstStage(TrackSignal signal, CancellationToken ct)
        {
            signal.State = TRACK_TEST_STATE.UNDER_TEST;

            bool relayActive = await CloseRelayAndCheckState(signal);
            ct.ThrowIfCancellationRequested();

            bool trackActive = await CheckMweTrackActiveState(signal);
            ct.ThrowIfCancellationRequested();

            await OpenRelayAndCheckState(signal);
            ct.ThrowIfCancellationRequested();

            // Thread.Sleep holds whichever thread resumed this method for DELAY_SHORT ms before
            // the input is read.
            Thread.Sleep(DELAY_SHORT);
            ct.ThrowIfCancellationRequested();

            bool trackInactive = await CheckMweTrackInactiveState(signal);

            if (!(relayActive && trackActive && relayActive && trackInactive))
                signal.State = TRACK_TEST_STATE.TEST_FAILED;
            else
            {
                signal.State = TRACK_TEST_STATE.TEST_SUCCESSFULL;
                signal.Message = string.Empty;
            }
        }

        /// <summary>
        /// Runs one signal without a cancellation token and without clearing Message first. Earlier
        /// reasons stay ahead of new ones unless the run succeeds, which clears Message.
        /// </summary>
        private async Task TestSingleSignalFirstStage(TrackSignal signal)
        {
            await TestSignalFirstStage(signal, CancellationToken.None);
        }

        /// <summary>
        /// Refreshes the MWE module's buffers, then indexes its states by track address minus one,
        /// so address 3 reads states[2]. The check succeeds only when the expected input is the
        /// single active one. With inputs 3 and 5 active while testing 3, the count is 2 and the
        /// check fails as a possible leak. With input 3 off it fails as not excited, whatever the
        /// other inputs show.
        /// </summary>
        private async Task<bool> CheckMweTrackActiveState(TrackSignal signal)
        {
            var module = signal.MWETrack.ParentViewModel;
            var track = signal.MWETrack;
            ConsoleWrite($"Sprawdzenie pobudzenia toru (Moduł MWE {module.GetAddress()}," +
                $" Tor {track.RepresentedTrack.Address} - ");

            await RefreshBuffersOfModule(module);

            var states = module.GetStates();
            bool onlyOneActive = states.Count(x => x == true) == 1;

            if (states[track.RepresentedTrack.Address - 1] == true && !onlyOneActive)
            {
                ConsoleWriteLine($"Tor pobudzony, dodatkowe tory pobudzone, możliwy wyciek", LINE_TYPE.ERROR);
                signal.Message += $"Dodatkowe tory pobudzone, możliwy wyciek; ";
                return false;
            }
            else if (states[track.RepresentedTrack.Address - 1] == true)
            {
                ConsoleWriteLine($"Tor pobudzony", LINE_TYPE.INFO);
                return true;
            }
            else
            {
                ConsoleWriteLine($"Tor niepobudzony", LINE_TYPE.ERROR);
                signal.Message += $"Brak pobudzenia toru; ";
                return false;
            }
        }

        /// <summary>
        /// Only the tested input is examined. Other inputs of the module are not checked when the
        /// relay opens.
        /// </summary>
        private async Task<bool> CheckMweTrackInactiveState(TrackSignal signal)
        {
            var module = signal.MWETrack.ParentViewModel;
            var track = signal.MWETrack;
            ConsoleWrite($"Sprawdzenie zaniku pobudzenia toru (Moduł MWE {module.GetAddress()}, " +
                $"Tor {track.RepresentedTrack.Address} - ");

            await RefreshBuffersOfModule(module);

            if (module.GetStates()[track.RepresentedTrack.Address - 1] != true)
            {
                ConsoleWriteLine($"Tor niepobudzony", LINE_TYPE.INFO);
                return true;
            }
            else
            {
                ConsoleWriteLine($"Tor pobudzony", LINE_TYPE.ERROR);
                signal.Message += $"Tor nie zmienił stanu na niepobudzony; ";
                return false;
            }
        }

        /// <summary>
        /// Closes the single relay, waits DELAY_LONG ms, refreshes the SOLVATIX buffers, and reads
        /// relay states by track address minus one.
        /// </summary>
        private async Task<bool> CloseRelayAndCheckState(TrackSignal signal)
        {
            var module = signal.SOLVATIXTrack.ParentViewModel;
            var track = signal.SOLVATIXTrack;
            ConsoleWrite($"Zamykanie przekaźnika (Moduł SOLVATIX {module.ConfObj.Address}, " +
                $"Tor {track.RepresentedTrack.Address} - ");

            // Only this signal's relay is switched on. The checks below expect it to be the only
            // closed relay in its SOLVATIX module.
            await _stateChanger.Change(signal, true);
            Thread.Sleep(DELAY_LONG);

            await RefreshBuffersOfModule(module);

            var states = module.GetStates();
            // Exactly one closed relay per SOLVATIX is expected. The check is per module, so closed
            // relays in other modules are not detected here.
            bool onlyOneActive = states.Count(x => x == true) == 1;

            // An open relay is reported first. The extra-relays check is reached only when the
            // tested relay did close.
            if (states[track.RepresentedTrack.Address - 1] != true)
            {
                ConsoleWriteLine($"Przekaźnik otwarty", LINE_TYPE.ERROR);
                signal.Message += $"Przekaźnik nie zamknął się; ";
                return false;
            }
            else
            {
                if (!onlyOneActive)
                {
                    ConsoleWriteLine($"Dodatkowe przekaźniki zamknięte, możliwy wyciek", LINE_TYPE.ERROR);
                    signal.Message += $"Dodatkowe przekaźniki zamknięte, możliwy wyciek; ";
                    return false;
                }
                else
                {
                    ConsoleWriteLine($"Przekaźnik zamknięty", LINE_TYPE.INFO);
                    return true;
                }
            }
        }

        /// <summary>
        /// Opens the relay, waits DELAY_SHORT ms, and rereads the module. Success means only that
        /// this relay's own entry no longer reads closed.
        /// </summary>
        private async Task<bool> OpenRelayAndCheckState(TrackSignal signal)
        {
            var module = signal.SOLVATIXTrack.ParentViewModel;
            var track = signal.SOLVATIXTrack;
            ConsoleWrite($"Otwieranie przekaźnika (Moduł SOLVATIX {module.ConfObj.Address}, " +
                $"Tor {track.RepresentedTrack.Address} - ");

            await _stateChanger.Change(signal, false);
            Thread.Sleep(DELAY_SHORT);
            await RefreshBuffersOfModule(module);

            // tylko dla wybranego pod 'States' sprawdzany jest stan
            var states = module.GetStates();

            if (states[track.RepresentedTrack.Address - 1] == true)
            {
                ConsoleWriteLine($"Przekaźnik zamknięty", LINE_TYPE.ERROR);
                signal.Message += $"Przekaźnik nie otworzył się; ";
                return false;
            }
            else
            {
                ConsoleWriteLine($"Przekaźnik otwarty", LINE_TYPE.INFO);
                return true;
            }
        }

        /// <summary>
        /// Only requests cancellation. The running first test stops at its next
        /// ThrowIfCancellationRequested check, after the current relay or buffer step has finished.
        /// Before any first test has started this does nothing, and any exception from Cancel is
        /// swallowed.
        /// </summary>
        private void FinishFirstTest()
        {
            if (_firstTestCts != null)
            {
                try
                {
                    _firstTestCts.Cancel();
                }
                catch { } // przerwane programowo
            }
        }

        /// <summary>
        /// Used by the open/close-all buttons through Task.Run. Exceptions there are not observed
        /// by the command. Every SOLVATIX child is refreshed, including any beyond the first 8.
        /// </summary>
        private async Task ChangeAllRelaysAndRefreshBuffers(bool targetState)
        {
            await _stateChanger.Change(Tracks, targetState);

            var solvatixModules = _parentViewModel.FindChildrenOfType<SOLVATIXViewModel>();
            foreach (var module in solvatixModules)
            {
                await RefreshBuffersOfModule(module);
            }
        }

        /// <summary>
        /// Reads the module's current frames through its IBuffersObserver component and passes them
        /// to HandleData. Every check calls this right before reading GetStates or BufferActive. No
        /// cancellation token is used, so a cancel waits for an ongoing read to finish.
        /// </summary>
        private async Task RefreshBuffersOfModule(ModuleBaseViewModel module)
        {
            var observer = module.GetComponent<IBuffersObserver>();
            var frames = await observer.ObserveAsync(CancellationToken.None);
            observer.HandleData(frames);
        }

        /// <summary>
        /// Writes the frame, with TALMERENUtils.IsConfirmationFrame and 3 passed to the exchange,
        /// only when the configuration object reports that it can both fetch and write. If it
        /// cannot fetch, an error status is reported. If it can fetch but cannot write, nothing is
        /// sent and nothing is reported.
        /// </summary>
        private async Task SendRequest(ConfigurationObject ConfObj, byte[] orderFrame)
        {
            if (await ConfObj.CanFetch())
            {
                if (await ConfObj.CanWrite())
                {
                    await ConfObj.Connection.ExchangeWriteAsync(orderFrame, TALMERENUtils.IsConfirmationFrame, default(CancellationToken), 3);
                }
            }
            else
            {
                Reporter.StatusError("Brak połączenia z urządzeniem");
            }
        }

        #endregion


        #region Second - Tests methods

        /// <summary>
        /// Only arms the sequence: resets the signals, asks for the lower voltage range, and sets
        /// stage FIRST. No hardware is touched until ProceedWithSecondTestCommand runs.
        /// </summary>
        private void CarryOutSecondTest()
        {
            ConsoleLines.Clear();
            SecondTestInProgress = true;
            SecondTestInfo = "Ustaw dolny zakres napięciowy";

            foreach (var track in Tracks)
            {
                track.State = TRACK_TEST_STATE.OUTPUT_LOW;
                track.Message = string.Empty;
            }

            _secondTestStage = SECOND_TEST_STAGE.FIRST;
        }

        /// <summary>
        /// Runs the check for the current stage and then advances it, so each call uses up one
        /// operator step. FIRST closes all relays and expects inputs off on the low range. SECOND
        /// expects inputs on after the high range is set. THIRD expects them off again, then opens
        /// all relays and finishes. At stage ZERO only the running flag changes.
        /// </summary>
        private async Task ProceedWithSecondTest()
        {
            // A new source for each call. FinishSecondTest cancels the current one, and that
            // cancellation is checked only before each module refresh.
            _secondTestCts = new CancellationTokenSource();
            SecondTestStageRunning = true;
            try
            {

            if (_secondTestStage == SECOND_TEST_STAGE.FIRST)
            {
                foreach (var track in Tracks)
                {
                    track.State = TRACK_TEST_STATE.OUTPUT_LOW; // zerowanie rozpoczętego już testu po ponownym jego starcie
                    track.Message = string.Empty;
                }

                // zamknięcie wszystkich przekaźników
                await _stateChanger.Change(Tracks, true);
                // Waits DELAY_LONG ms, the same delay the single-relay close check uses, before
                // any buffer is read.
                Thread.Sleep(DELAY_LONG);

                // akwizycja danych spod bloków
                var solvatixModules = _parentViewModel.FindChildrenOfType<SOLVATIXViewModel>().Take(NUMBER_OF_MODULES).ToList();
                var mweModules = _parentViewModel.FindChildrenOfType<MWEViewModel>().Take(NUMBER_OF_MODULES).ToList();

                // MWE and SOLVATIX buffers are both read, because on the low range the relays must read
                // closed while the inputs stay off.
                foreach (var item in mweModules.Concat(solvatixModules))
                {
                    var ct = _secondTestCts.Token;
                    ct.ThrowIfCancellationRequested();

                    await RefreshBuffersOfModule(item);
                }

                // przydział bloków odpowiednio dla zakresu - siła robocza
                foreach (var track in Tracks)
                {
                    // A track can fail both checks and then carries two reasons. It becomes
                    // TEST_SUCCESSFULL only when its relay reads closed and its input reads off.
                    if (track.SOLVATIXTrack.BufferActive != true)
                    {
                        ConsoleWriteLine($"Przekażnik {track} nie zamknął się", LINE_TYPE.ERROR);
                        track.Message += $"Przekaźnik nie zamknął się; ";
                        track.State = TRACK_TEST_STATE.TEST_FAILED;
                    }

                    if (track.MWETrack.BufferActive != false)
                    {
                        ConsoleWriteLine($"{track} pobudzony na dolnym zakresie", LINE_TYPE.ERROR);
                        track.Message += $"Tor pobudzony na dolnym zakresie; ";
                        track.State = TRACK_TEST_STATE.TEST_FAILED;
                    }

                    if (track.MWETrack.BufferActive == false && track.SOLVATIXTrack.BufferActive == true)
                    {
                        track.State = TRACK_TEST_STATE.TEST_SUCCESSFULL;
                    }
                }

                // console info
                var count = Tracks.Count(x => x.State == TRACK_TEST_STATE.TEST_FAILED);
                ConsoleWriteLine($"Test II - etap 1 zakończony, ilość błędów: {count}", count > 0 ? LINE_TYPE.ERROR : LINE_TYPE.INFO);

                // przejście dalej
                SecondTestInfo = "Ustaw górny zakres napięciowy";
                // The relays stay closed from here on: SECOND and THIRD do not switch them and
                // read only the MWE buffers.
                _secondTestStage = SECOND_TEST_STAGE.SECOND;
            }
            else if (_secondTestStage == SECOND_TEST_STAGE.SECOND)
            {
                foreach (var track in Tracks)
                {
                    track.State = TRACK_TEST_STATE.OUTPUT_LOW; // zerowanie rozpoczętego już testu po ponownym jego starcie
                    track.Message = string.Empty;
                }

                // akwizycja danych spod bloków
                var mweModules = _parentViewModel.FindChildrenOfType<MWEViewModel>().Take(NUMBER_OF_MODULES).Cast<MWEViewModel>().ToList();

                foreach (var item in mweModules)
                {
                    var ct = _secondTestCts.Token;
                    ct.ThrowIfCancellationRequested();

                    await RefreshBuffersOfModule(item);
                }

                // przydział bloków odpowiednio dla zakresu - siła robocza
                foreach (var track in Tracks)
                {
                    if (track.MWETrack.BufferActive != true)
                    {
                        ConsoleWriteLine($"{track} niepobudzony na górnym zakresie", LINE_TYPE.ERROR);
                        track.Message += $"Tor niepobudzony na górnym zakresie; ";
                        track.State = TRACK_TEST_STATE.TEST_FAILED;
                    }
                    else
                    {
                        track.State = TRACK_TEST_STATE.TEST_SUCCESSFULL;
                    }
                }

                // console info
                var count = Tracks.Count(x => x.State == TRACK_TEST_STATE.TEST_FAILED);
                ConsoleWriteLine($"Test II - etap 2 zakończony, ilość błędów: {count}", count > 0 ? LINE_TYPE.ERROR : LINE_TYPE.INFO);

                // przejście dalej
                SecondTestInfo = "Ustaw dolny zakres napięciowy";
                // THIRD repeats the low-range input check of FIRST without checking the relays
                // again.
                _secondTestStage = SECOND_TEST_STAGE.THIRD;
            }
            else if (_secondTestStage == SECOND_TEST_STAGE.THIRD)
            {
                foreach (var track in Tracks)
                {
                    track.State = TRACK_TEST_STATE.OUTPUT_LOW; // zerowanie rozpoczętego już testu po ponownym jego starcie
                    track.Message = string.Empty;
                }

                // akwizycja danych spod bloków
                var mweModules = _parentViewModel.FindChildrenOfType<MWEViewModel>().Take(NUMBER_OF_MODULES).Cast<MWEViewModel>().ToList();

                foreach (var item in mweModules)
                {
                    var ct = _secondTestCts.Token;
                    ct.ThrowIfCancellationRequested();

                    await RefreshBuffersOfModule(item);
                }

                // przydział bloków odpowiednio dla zakresu - siła robocza
                foreach (var track in Tracks)
                {
                    if (track.MWETrack.BufferActive != false)
                    {
                        ConsoleWriteLine($"{track} pobudzony na dolnym zakresie", LINE_TYPE.ERROR);
                        track.Message += $"Tor pobudzony na dolnym zakresie; ";
                        track.State = TRACK_TEST_STATE.TEST_FAILED;
                    }
                    else
                    {
                        track.State = TRACK_TEST_STATE.TEST_SUCCESSFULL;
                    }
                }

                // console info
                var count = Tracks.Count(x => x.State == TRACK_TEST_STATE.TEST_FAILED);
                ConsoleWriteLine($"Test II - etap 3 zakończony, ilość błędów: {count}", count > 0 ? LINE_TYPE.ERROR : LINE_TYPE.INFO);

                // otwarcie wszystkich przekaźników
                await _stateChanger.Change(Tracks, false);

                // akwizycja danych spod bloków
                var solvatixModules = _parentViewModel.FindChildrenOfType<SOLVATIXViewModel>().Take(NUMBER_OF_MODULES).ToList();

                // The SOLVATIX buffers are reread after all relays are opened, but no relay state
                // is evaluated here.
                foreach (var item in solvatixModules)
                {
                    var ct = _secondTestCts.Token;
                    ct.ThrowIfCancellationRequested();

                    await RefreshBuffersOfModule(item);
                }

                // zakończenie testu
                FinishSecondTest();
            }

            }
            finally
            {
                // In a finally block, so a cancellation or a failed exchange still clears
                // SecondTestStageRunning, and the stage is not advanced.
                SecondTestStageRunning = false;
            }
        }

        /// <summary>
        /// Cancels the current second-test source and returns to ZERO with the prompt cleared. It
        /// is called by the cancel command, at the end of stage THIRD, and at the start of
        /// CarryOutFirstTest. Signal states and messages are left as they are.
        /// </summary>
        private void FinishSecondTest()
        {
            _secondTestCts.TryCancel();
            SecondTestInProgress = false;
            SecondTestInfo = string.Empty;
            _secondTestStage = SECOND_TEST_STAGE.ZERO;
        }

        #endregion


        #region Console methods

        /// <summary>
        /// Appends a fragment to the pending line, and nothing reaches ConsoleLines until a flush.
        /// For example, a module label written here followed by ConsoleWriteLine with the result
        /// adds one line holding both parts.
        /// </summary>
        private void ConsoleWrite(string text)
        {
            _lineText += text;
        }

        /// <summary>
        /// Emits the pending text plus the final text as one line of the given type, then empties
        /// the buffer.
        /// </summary>
        private void ConsoleWriteLine(string text, LINE_TYPE type)
        {
            var line = new ConsoleLine
            {
                Text = _lineText + text,
                Type = type
            };
            _lineText = string.Empty;
            ConsoleLines.Add(line);
        }

        /// <summary>
        /// Discards pending text without emitting it.
        /// </summary>
        private void ConsoleLineClear()
        {
            _lineText = string.Empty;
        }

        /// <summary>
        /// Emits only the pending text. TestConnection uses it after ConsoleWrite, so the module
        /// name and its result share one line.
        /// </summary>
        private void ConsoleAddLine(LINE_TYPE type)
        {
            var line = new ConsoleLine
            {
                Text = _lineText,
                Type = type
            };
            _lineText = string.Empty;
            ConsoleLines.Add(line);
        }

        #endregion


        #region General check-up & LINQ methods

        /// <summary>
        /// The parent is always yielded first, then only its direct SOLVATIX and MWE children. Deeper
        /// descendants and other module types are not checked for connection.
        /// </summary>
        private IEnumerable<ModuleBaseViewModel> GatherAllModules(ModuleBaseViewModel vm)
        {
            yield return vm;

            foreach (var item in vm.Children)
            {
                if (item is SOLVATIXViewModel || item is MWEViewModel)
                    yield return item;
            }
        }

        /// <summary>
        /// Lazily yields the tracks of each module whose ConfObj implements IHasTracks, in module
        /// order. Other modules add nothing.
        /// </summary>
        private IEnumerable<TrackBase> GatherAllTracks(IEnumerable<ModuleBaseViewModel> modules)
        {
            foreach (var item in modules)
            {
                if (item.ConfObj is IHasTracks trackCollectionObject)
                {
                    foreach (var track in trackCollectionObject.GetTracks())
                        yield return track;
                }
            }
        }

        #endregion

    }
}
