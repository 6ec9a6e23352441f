/*
 * Lets the user add input logic point duplications to one manager, then step through the other
 * managers in its group. The point definitions are read once from the database for the starting
 * manager's parent type. CurrentDefinitions shows the definitions whose Number is not already used
 * by the shown manager, filtered by SearchText. Switching managers rebinds CurrentDuplications to
 * that manager's collection and fills in names and descriptions that are missing, by Number.
 */
namespace IxvoNix.ViewModels.Concrete.Modules.SOLVATIX
{
    using Base;
    using global::Common.Library;
    using Core.ConcreteModels;
    using Core.ConcreteModels.MLG;
    using Core.Interfaces;
    using Interfaces;
    using System.Collections.Generic;
    using System.Linq;

    public class SOLVATIXTrackLogicalPointsViewModel : ViewModelBase, ILogicPointsDuplicationManager
    {
        private SafeObservableCollection<LogicPointDefinition> currentDefinitions;
        private SafeObservableCollection<LogicalPointDuplication> currentDuplications;
        private string searchText = "";
        private string header = "Tor";

        /// <summary>
        /// Position of the shown manager in duplicationsMangers; FindIndex compares by reference
        /// and gives -1 when the starting manager is not in the group.
        /// </summary>
        private int _currentTrackIndex;
        /// <summary>
        /// Every lookup, search and name fill-in works against this one list.
        /// </summary>
        private List<LogicPointDefinition> _logicPointDefinitions;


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
            get { return header; }
            set
            {
                // Setting the header also refreshes the search.
                SetProperty(ref header, value);
                SearchForLogicPointWithText();
            }
        }

        public SafeObservableCollection<LogicPointDefinition> CurrentDefinitions
        {
            get { return currentDefinitions; }
            set { SetProperty(ref currentDefinitions, value); }
        }

        public SafeObservableCollection<LogicalPointDuplication> CurrentDuplications
        {
            get { return currentDuplications; }
            set { SetProperty(ref currentDuplications, value); }
        }

        public List<IUsesLogicPointsDuplication> duplicationsMangers { get; set; }

        public ParameterizedRelayCommand<LogicPointDefinition> AddLogicPointDuplicationCommand { get; }
        public ParameterizedRelayCommand<int> SwitchDuplicationsGroupCommand { get; }


        public SOLVATIXTrackLogicalPointsViewModel(IUsesLogicPointsDuplication current, IEnumerable<IUsesLogicPointsDuplication> group)
        {
            duplicationsMangers = group.ToList();
            _currentTrackIndex = duplicationsMangers.ToList().FindIndex(x => x == current);
            _logicPointDefinitions = IxvoNixDatabaseConnection.ReadLogicPoints(current.Parent.ParentType.Name, LOGIC_POINT_TYPE.INPUT).ToList();

            // CurrentDefinitions must exist before SwitchRepresentedTrack runs, because every
            // search starts by clearing it.
            CurrentDefinitions = new SafeObservableCollection<LogicPointDefinition>(_logicPointDefinitions);

            CurrentDuplications = new SafeObservableCollection<LogicalPointDuplication>();

            MatchDefinitionsInList(CurrentDuplications);

            AddLogicPointDuplicationCommand = new ParameterizedRelayCommand<LogicPointDefinition>(AddLogicPointDuplication);
            SwitchDuplicationsGroupCommand = new ParameterizedRelayCommand<int>(SwitchRepresentedTrack);
            SwitchRepresentedTrack(current);
        }

        /// <summary>
        /// string.Compare makes the name lookup case-sensitive; an unknown name gives null, and
        /// nothing is added.
        /// </summary>
        public void AddLogicPointDuplication(string name)
        {
            var logicPointDefinition = GetLogicPointWithName(name);
            AddLogicPointDuplication(logicPointDefinition);
        }

        /// <summary>
        /// Each Number can appear only once in the shown manager's duplications; the refresh then
        /// drops the added point from CurrentDefinitions.
        /// </summary>
        private void AddLogicPointDuplication(LogicPointDefinition pointToDuplicate)
        {
            if (pointToDuplicate == null || IsPointAlreadyInUse(pointToDuplicate))
                return;

            CurrentDuplications.Add(new LogicalPointDuplication(pointToDuplicate));
            RefreshSearchResults();
        }

        /// <summary>
        /// Moves by value from the current index, passing 0 and Count - 1 to MathUtils.LimitToRange
        /// as bounds; for example, index 0 with value -1 gives -1 before limiting. An empty group
        /// changes nothing.
        /// </summary>
        private void SwitchRepresentedTrack(int value)
        {
            if (duplicationsMangers.Count > 0)
            {
                _currentTrackIndex += value;
                _currentTrackIndex = MathUtils.LimitToRange(_currentTrackIndex, 0, duplicationsMangers.Count - 1);
                var manager = duplicationsMangers[_currentTrackIndex];

                SwitchRepresentedTrack(manager);
            }
        }

        /// <summary>
        /// Setting GroupHeader already runs a search, but against the old duplications; the
        /// RefreshSearchResults call after the swap is the one that filters by the new manager's
        /// points.
        /// </summary>
        private void SwitchRepresentedTrack(IUsesLogicPointsDuplication manager)
        {
            GroupHeader = manager.Name;
            CurrentDuplications = manager.LogicalPointDuplications;
            MatchDefinitionsInList(CurrentDuplications);
            RefreshSearchResults();
        }

        /// <summary>
        /// Fills Name and Description only on entries whose name is empty, taking them from the
        /// definition with the same Number; entries with no such definition stay blank.
        /// </summary>
        private void MatchDefinitionsInList(IEnumerable<LogicalPointDuplication> pointDuplications)
        {
            foreach (LogicalPointDuplication output in pointDuplications)
            {
                if (string.IsNullOrEmpty(output.Name))
                {
                    var match = GetLogicPointWithNumber(output.Number);
                    if (match != null)
                    {
                        output.Name = match.Name;
                        output.Description = match.Description;
                    }
                }
            }
        }

        private void SearchForLogicPointWithText()
        {
            CurrentDefinitions.Clear();
            var availibleLogicPointDefinitions = GetCurrentlyAddableDefinitions();

            // With no search text the collection is replaced as a whole, which raises a property
            // change; otherwise the cleared collection is refilled in place.
            if (string.IsNullOrEmpty(SearchText))
            {
                CurrentDefinitions = new SafeObservableCollection<LogicPointDefinition>(availibleLogicPointDefinitions);
                return;
            }

            foreach (LogicPointDefinition point in availibleLogicPointDefinitions)
            {
                // Example: Number 15 matches "1" but not "5", because the number test is a prefix
                // match, while description and name match any substring regardless of case.
                if (SearchNumber(point, SearchText) || SearchDescription(point, SearchText) || SearchName(point, SearchText))
                    CurrentDefinitions.Add(point);
            }
        }

        private bool SearchNumber(LogicPointDefinition point, string text)
        {
            return point.Number.ToString().StartsWith(text);
        }

        private bool SearchDescription(LogicPointDefinition point, string text)
        {
            return point.Description.ToLower().Contains(text.ToLower());
        }

        private bool SearchName(LogicPointDefinition point, string text)
        {
            return point.Name.ToLower().Contains(text.ToLower());
        }

        /// <summary>
        /// Use is judged by Number alone, so an existing duplication with that number blocks the
        /// definition whatever its name.
        /// </summary>
        private bool IsPointAlreadyInUse(LogicPointDefinition point)
        {
            return CurrentDuplications.FirstOrDefault(x => x.Number == point.Number) != null;
        }

        private LogicPointDefinition GetLogicPointWithName(string name)
        {
            return _logicPointDefinitions.FirstOrDefault(x => string.Compare(x.Name, name) == 0);
        }

        private LogicPointDefinition GetLogicPointWithNumber(byte number)
        {
            return _logicPointDefinitions.FirstOrDefault(x => x.Number == number);
        }

        /// <summary>
        /// Deferred query: it checks against CurrentDuplications as they stand when it is
        /// enumerated, not when it is created.
        /// </summary>
        private IEnumerable<LogicPointDefinition> GetCurrentlyAddableDefinitions()
        {
            return _logicPointDefinitions.Where(x => !IsPointAlreadyInUse(x));
        }

        private void RefreshSearchResults()
        {
            SearchForLogicPointWithText();
        }
    }
}
