/*
 * Lets the user pick signals for a recorder from the CZAZNT_SIGNALS table. The constructor loads
 * that table into a master list and shows every entry not already chosen in AvailableSignals.
 * AddSignalsCommand moves signals into CurrentSignals and out of both available lists. Setting
 * SearchText refilters AvailableSignals from the master list, so signals already added stay out of
 * search results.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Recorders
{
    public class RecorderSignalsViewModel : ViewModelBase
    {
        public string SearchText
        {
            get => searchText;
            // The filter runs on every assignment, even when the new value equals the old one.
            set
            {
                SetProperty(ref this.searchText, value);
                this.SearchForLogicPointWithText();
            }
        }

        #region Kolekcje
        private string searchText = "";
        private SafeObservableCollection<RecorderSignal> currentSignals;
        public SafeObservableCollection<RecorderSignal> CurrentSignals
        {
            get => currentSignals;
            set => SetProperty(ref currentSignals, value);
        }

        private SafeObservableCollection<RecorderSignal> availableSignals;
        public SafeObservableCollection<RecorderSignal> AvailableSignals
        {
            get => availableSignals;
            set => SetProperty(ref availableSignals, value);
        }

        private RecorderConfiguration _recorder;
        /// <summary>
        /// Master list of signals that can still be added; each search rebuilds AvailableSignals
        /// from it.
        /// </summary>
        private List<RecorderSignal> _allAvailablesSignals;

        #endregion
        #region Inicjalizacja

        public string Header { get; }

        public RecorderSignalsViewModel(RecorderConfiguration recorder)
        {
            if (recorder == null)
                throw new ArgumentNullException(nameof(recorder));
            this._recorder = recorder;
            this.Header = "Sygnał - " + recorder.Header;

            //Ładowanie komend
            this.AddSignalsCommand = new ParameterizedRelayCommand<IEnumerable<RecorderSignal>>(this.AddSignals);

            //Pozostałe sygnały zdefiniowane w systemie
            _allAvailablesSignals = IxvoNixDatabaseConnection.Read<RecorderSignal>("CZAZNT_SIGNALS").ToList();

            // CurrentSignals is always null at this point, so the recorder starts with an empty
            // selection and every loaded signal becomes available.
            if (this.CurrentSignals == null)
                this.CurrentSignals = new SafeObservableCollection<RecorderSignal>();

            this.AvailableSignals = new SafeObservableCollection<RecorderSignal>(_allAvailablesSignals.Except(this.CurrentSignals));
        }

        #endregion
        #region Commands

        public ParameterizedRelayCommand<IEnumerable<RecorderSignal>> AddSignalsCommand { get; }

        private void AddSignals(IEnumerable<RecorderSignal> signals)
        {
            foreach (var signal in signals)
            {
                // Processing stops at the first null or already-present signal, so signals after
                // it in the same batch are not added.
                if (signal == null || CurrentSignals.Contains(signal)) break;

                CurrentSignals.Add(signal);
                AvailableSignals.Remove(signal);
                _allAvailablesSignals.Remove(signal);
            }
        }

        #endregion
        #region Searcher
        private void SearchForLogicPointWithText()
        {
            var availableSignals = _allAvailablesSignals.ToList();

            AvailableSignals.Clear();

            // Empty or null text restores the whole master list by assigning a new collection
            // object instead of refilling the cleared one.
            if (string.IsNullOrEmpty(this.SearchText))
            {
                AvailableSignals = new SafeObservableCollection<RecorderSignal>(availableSignals);
                return;
            }

            foreach (var availableSignal in availableSignals)
            {
                // A signal matches if its number starts with the text or its description contains
                // it, ignoring case; text "12" matches number 125 or description "Input 12a".
                if (this.SearchNumber(availableSignal, this.SearchText) || this.SearchDescription(availableSignal, this.SearchText))
                    AvailableSignals.Add(availableSignal);
            }
        }

        private bool SearchNumber(RecorderSignal signal, string text)
        {
            string signalName = signal.Number.ToString();
            return signalName.StartsWith(text);
        }

        private bool SearchDescription(RecorderSignal signal, string text)
        {
            string signalDescription = signal.Description;
            return signalDescription.ToLower().Contains(text.ToLower());
        }
        #endregion
    }
}
