/*
 * Edits the logical point duplications attached to one LED and lets the user step through the
 * other LEDs of its group. All output point definitions are loaded once; the searchable list shows
 * those whose number is not yet among the current LED's duplications. Adding a point appends it
 * and reruns the search, and switching LED swaps in that LED's collection and refreshes names and
 * descriptions on its entries.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    using IxvoNix.Core;
    using IxvoNix.Core.ConcreteModels.MLC;
    using IxvoNix.Core.ConcreteModels.MLG;
    using global::Common.Library;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.ConcreteModels;
    using Interfaces;

    public class LedLogicalPointsViewModel : Base.ViewModelBase, ILogicPointsDuplicationManager
    {
        private SafeObservableCollection<LogicPointDefinition> currentDefinitions;
        private SafeObservableCollection<LogicalPointDuplication> currentDuplications;
        private LedGroupViewModel _currentLedGroup;
        private LED _currentLed;
        private int _currentLedIndex;
        private LED[] _leds;
        private LogicPointDefinition[] _allDefinitions;
        private string searchText = "";
        private string groupHeader = "LED";

        public LedLogicalPointsViewModel(LEDViewModel currentLedViewModel)
        {
            ConfigurationObject conf = currentLedViewModel.ParentViewModel.Parent;
            IManagesLogicPoints managingParent = currentLedViewModel.ParentViewModel as IManagesLogicPoints;

            // Definitions come from the parent when it implements IManagesLogicPoints; otherwise
            // the output points are read from the database by the configuration type name.
            _allDefinitions = (managingParent?.LogicPointDefinitionsOutputs.ToArray()
                ?? IxvoNixDatabaseConnection.ReadLogicPoints(conf.Type.Name, LOGIC_POINT_TYPE.OUTPUT).ToArray());

            // The LED view model must belong to one of the parent's groups; otherwise the group is
            // null and the next line throws.
            _currentLedGroup = currentLedViewModel.ParentViewModel.LedGroups.FirstOrDefault(x => x.LEDs.Contains(currentLedViewModel));
            CurrentDefinitions = new SafeObservableCollection<LogicPointDefinition>();
            _leds = _currentLedGroup.LEDs.Select(x => x.RepresentedLED).ToArray();
            _currentLed = currentLedViewModel.RepresentedLED;
            _currentLedIndex = _leds.IndexOf(_currentLed);

            // The first list shows every definition, including ones the LED already uses; the
            // in-use filter only applies once the search text changes or a point is added.
            CurrentDefinitions = new SafeObservableCollection<LogicPointDefinition>(_allDefinitions);

            // When the LED has a collection, this is the same instance, so later additions land
            // directly in the LED model.
            CurrentDuplications = _currentLed.LogicalPointDuplications ?? new SafeObservableCollection<LogicalPointDuplication>();
            // For example Name L1 with Header Alarm gives L1 - Alarm, and an empty Header gives
            // just L1.
            GroupHeader = _currentLed.Name + (string.IsNullOrEmpty(_currentLed.Header) ? "" : (" - " + _currentLed.Header));
            AddLogicPointDuplicationCommand = new ParameterizedRelayCommand<LogicPointDefinition>(AddLogicPointDuplication);
            SwitchDuplicationsGroupCommand = new ParameterizedRelayCommand<int>(SwitchRepresentedLED);
            MatchDefinitionsOnListChanged();
        }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                SetProperty(ref searchText, value);
                SearchForLogicPointWithText();
            }
        }

        public string GroupHeader
        {
            get { return groupHeader; }
            set
            {
                SetProperty(ref groupHeader, value);
            }
        }

        public SafeObservableCollection<LogicPointDefinition> CurrentDefinitions
        {
            get { return currentDefinitions; }
            set
            {
                SetProperty(ref currentDefinitions, value);
            }
        }

        public SafeObservableCollection<LogicalPointDuplication> CurrentDuplications
        {
            get { return currentDuplications; }
            set
            {
                SetProperty(ref currentDuplications, value);
            }
        }

        public ParameterizedRelayCommand<LogicPointDefinition> AddLogicPointDuplicationCommand { get; }

        public ParameterizedRelayCommand<int> SwitchDuplicationsGroupCommand { get; }

        private void SwitchRepresentedLED(int indexIncrement)
        {
            // The new position is passed through LimitToRange with the first and last indexes of
            // the group as bounds.
            _currentLedIndex = (_currentLedIndex + indexIncrement).LimitToRange(0, _leds.Length - 1);
            _currentLed = _leds[_currentLedIndex];
            // Unlike the constructor, a LED without a duplications collection throws here instead
            // of getting an empty one.
            CurrentDuplications = _currentLed.LogicalPointDuplications ?? throw new NullReferenceException("LogicalDuplications collection was null in SwitchRepresentedLED in LedLogicalPointsViewModel");
            GroupHeader = _currentLed.Name + (string.IsNullOrEmpty(_currentLed.Header) ? "" : (" - " + _currentLed.Header));
            MatchDefinitionsOnListChanged();
        }
        private void AddLogicPointDuplication(LogicPointDefinition pointToDuplicate)
        {
            // Null selections and numbers already present are ignored, so each number appears at
            // most once through this path; the search rerun afterwards drops the added point from
            // the visible definitions.
            if (pointToDuplicate == null || IsPointAlreadyInUse(pointToDuplicate))
                return;
            CurrentDuplications.Add(new LogicalPointDuplication(pointToDuplicate));
            RefreshSearchResults();
        }

        private void MatchDefinitionsOnListChanged()
        {
            // Entries are matched to definitions by number; an entry with no matching definition
            // keeps its current name and description.
            foreach (var i in CurrentDuplications)
            {
                var lp = GetLogicPointWithNumber(i.Number);
                if (lp != null)
                {
                    i.Name = lp.Name;
                    i.Description = lp.Description;
                }
            }
        }

        private void SearchForLogicPointWithText()
        {
            var toSearch = GetCurrentlyAddableDefinitions().ToList();
            CurrentDefinitions.Clear();

            // Empty text replaces the whole collection, raising a property change, while other
            // text clears and refills the existing instance.
            if (string.IsNullOrEmpty(SearchText))
            {
                CurrentDefinitions = new SafeObservableCollection<LogicPointDefinition>(toSearch);
                return;
            }

            foreach (var i in toSearch)
            {
                // A point matches when its number starts with the text or its name or description
                // contains it, ignoring case; for example text 1 matches numbers 1, 12 and 100.
                if (SearchNumber(i, SearchText) || SearchDescription(i, SearchText) || SearchName(i, SearchText))
                    CurrentDefinitions.Add(i);
            }
        }

        private bool SearchNumber(LogicPointDefinition point, string text) => point.Number.ToString().StartsWith(text);

        private bool SearchDescription(LogicPointDefinition point, string text) => point.Description.ToLower().Contains(text.ToLower());
        private bool SearchName(LogicPointDefinition point, string text) => point.Name.ToLower().Contains(text.ToLower());

        private bool IsPointAlreadyInUse(LogicPointDefinition point) => CurrentDuplications.FirstOrDefault(x => x.Number == point.Number) != null;

        private LogicPointDefinition GetLogicPointWithNumber(byte number) => _allDefinitions.FirstOrDefault(x => x.Number == number);

        private IEnumerable<LogicPointDefinition> GetCurrentlyAddableDefinitions()
        {
            return _allDefinitions.Where(x => !IsPointAlreadyInUse(x));
        }

        private void RefreshSearchResults()
        {
            SearchForLogicPointWithText();
        }
    }
}
