/*
 * Lets the user attach logic point duplications, chosen from the output logic point definitions,
 * to a track of the parent SOLVATIX view model, and steps through its tracks.
 * switchRepresentedTrack sets Name and points LogicalPointDuplications at the shown track's
 * collection. The Name setter re-runs Search and the LogicalPointDuplications setter re-runs
 * matchDefinitions, so the definitions and SearchResults must be ready before the first switch.
 * The public Get methods hand out the current duplications and the definitions, and
 * AddLogicPointDuplication(string) adds a duplication by definition name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using Common.Library;
using IxvoNix.Core.ConcreteModels;

namespace IxvoNix.ViewModels.Concrete.Modules.SOLVATIX
{
    public class LogicalPointsViewModel : ViewModelBase, IHasLogicalPoints
    {
        public ParameterizedRelayCommand<LogicPointDefinition> addLogicPointDuplicationCommand;
        public ParameterizedRelayCommand<int> switchRepresentedTrackCommand;

        /// <summary>
        /// Starts empty but is replaced on construction by the shown track's collection. Additions
        /// go to whichever collection this field holds.
        /// </summary>
        private SafeObservableCollection<LogicalPointDuplication> logicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>();
        private SOLVATIXViewModel parentViewModel;
        private SafeObservableCollection<LogicPointDefinition> searchResults;
        /// <summary>
        /// Loaded once in the constructor; matching and searching both read it.
        /// </summary>
        private List<LogicPointDefinition> logicPointDefinitions = new List<LogicPointDefinition>();
        /// <summary>
        /// Position of the shown track in TrackViewModels. FindIndex sets it to -1 when the
        /// starting track is not in the list.
        /// </summary>
        private int currentTrackViewModelIndex;

        private string searchText = "";
        private string name = "Tor";


        public ParameterizedRelayCommand<LogicPointDefinition> AddLogicPointDuplicationCommand { get => addLogicPointDuplicationCommand; set => SetProperty(ref addLogicPointDuplicationCommand, value); }
        public ParameterizedRelayCommand<int> SwitchRepresentedTrackCommand { get => switchRepresentedTrackCommand; set => SetProperty(ref switchRepresentedTrackCommand, value); }


        public SafeObservableCollection<LogicalPointDuplication> LogicalPointDuplications
        {
            get
            {
                return logicalPointDuplications;
            }

            set
            {
                SetProperty(ref logicalPointDuplications, value);
                // The newly assigned collection takes the names and descriptions of the matching
                // definitions at once.
                matchDefinitions();
            }
        }

        public SOLVATIXViewModel ParentViewModel { get => parentViewModel; set => SetProperty(ref parentViewModel, value); }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                SetProperty(ref searchText, value);
                Search();
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value);
                // Switching track therefore reapplies the current search text.
                Search();
            }
        }

        public SafeObservableCollection<LogicPointDefinition> SearchResults { get => searchResults; set => SetProperty(ref searchResults, value); }

        public SafeObservableCollection<TrackViewModel> TrackViewModels { get; set; }


        public LogicalPointsViewModel(TrackViewModel trackVM)
        {
            ParentViewModel = trackVM.ParentViewModel;
            // Stepping follows the parent's Tracks, read at each step for its current count and
            // order.
            TrackViewModels = ParentViewModel.Tracks;

            currentTrackViewModelIndex = TrackViewModels.ToList().FindIndex(x => x == trackVM);

            var top = ParentViewModel.ConfObj.GetHierarchyTop();
            // Definitions are requested by the type name of the top of the configuration
            // hierarchy, for the OUTPUT logic point type (the points that drive tracks) only.
            logicPointDefinitions = LogicPointDatabaseConnection.instance.RequestLogicPointList(top.GetType().Name, LOGIC_POINT_TYPE.OUTPUT);

            // The definitions and SearchResults must be set before the switch below. Its Name
            // assignment runs Search, which throws on a null SearchResults, and matchDefinitions
            // needs the definitions loaded.
            SearchResults = new SafeObservableCollection<LogicPointDefinition>(logicPointDefinitions);

            switchRepresentedTrack(trackVM);

            AddLogicPointDuplicationCommand = new ParameterizedRelayCommand<LogicPointDefinition>(addLogicPointDuplication);
            SwitchRepresentedTrackCommand = new ParameterizedRelayCommand<int>(switchRepresentedTrack);
        }

        public void AddLogicPointDuplication(string name)
        {
            // String.Compare is case-sensitive here, so only an exact name selects a definition,
            // and the first match wins. With no match, the null result makes the call do nothing.
            var logicPoint = logicPointDefinitions.Find(x => String.Compare(x.Name, name) == 0);
            addLogicPointDuplication(logicPoint);
        }

        private void switchRepresentedTrack(int value)
        {
            // An empty track list leaves everything unchanged. Example: with five tracks and the
            // index at 4, a step of +1 gives 5, which LimitToRange brings back to 4. A starting
            // index of -1 plus 1 gives the first track.
            if (TrackViewModels.Count > 0)
            {
                currentTrackViewModelIndex += value;
                currentTrackViewModelIndex = MathUtils.LimitToRange(currentTrackViewModelIndex , 0 , TrackViewModels.Count-1);

                TrackViewModel newTrackViewModel = TrackViewModels[currentTrackViewModelIndex];

                switchRepresentedTrack(newTrackViewModel);
            }
        }
        private void switchRepresentedTrack(TrackViewModel trackVM)
        {
            Name = trackVM.RepresentedTrack.Name;
            LogicalPointDuplications = trackVM.RepresentedTrack.LogicalPointDuplications;
        }

        /// <summary>
        /// Each duplication of the shown track takes Name and Description from the first definition
        /// with its Number. Duplications without a matching definition keep their stored text.
        /// </summary>
        private void matchDefinitions()
        {
            foreach(LogicalPointDuplication logicPoint in LogicalPointDuplications)
            {
                var definitionLogicPoint = logicPointDefinitions.Find(x => x.Number == logicPoint.Number);
                if (definitionLogicPoint != null)
                {
                    logicPoint.Name = definitionLogicPoint.Name;
                    logicPoint.Description = definitionLogicPoint.Description;
                }
            }
        }

        private void addLogicPointDuplication(LogicPointDefinition obj)
        {
            // A null command parameter, or a name lookup that found nothing, adds nothing.
            if (obj == null) return;

            LogicalPointDuplication newLP = new LogicalPointDuplication
            {
                Name = obj.Name,
                Description = obj.Description,
                Number = obj.Number,
                IsNegation = false,
            };

            // Nothing checks for an existing duplication with the same Number, so one definition
            // picked twice is added twice.
            LogicalPointDuplications.Add(newLP);
        }

        public SafeObservableCollection<LogicalPointDuplication> GetLogicalPointDuplications()
        {
            // This is the collection of the track last switched to.
            return logicalPointDuplications;
        }

        public List<LogicPointDefinition> GetLogicalPointsDefinitions()
        {
            return logicPointDefinitions;
        }

        /// <summary>
        /// With an empty SearchText, SearchResults becomes a new collection of all definitions.
        /// Otherwise the cleared collection keeps definitions whose number starts with the text, or
        /// whose description or name contains it, ignoring case. Example: "4" matches numbers 4 and
        /// 41 but not 14, unless the name or description holds "4".
        /// </summary>
        private void Search()
        {
            if (SearchResults == null) throw new System.NullReferenceException("SearchResults cannot be null");
            SearchResults.Clear();
            if (string.IsNullOrEmpty(SearchText))
            {
                SearchResults = new SafeObservableCollection<LogicPointDefinition>(logicPointDefinitions);
                return;
            }
            foreach (LogicPointDefinition lp in logicPointDefinitions)
            {
                if (lp.Number.ToString().StartsWith(SearchText) || lp.Description.ToLower().Contains(SearchText.ToLower()) || lp.Name.ToLower().Contains(SearchText.ToLower()))
                {
                    SearchResults.Add(lp);
                }
            }
        }

    }
}
