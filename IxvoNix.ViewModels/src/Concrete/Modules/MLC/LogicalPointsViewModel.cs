/*
 * Lets the user attach logic point duplications, chosen from the output logic point definitions,
 * to an LED of an LED group, and steps through that group's LEDs. The constructor loads the
 * definitions once, and Search filters them into SearchResults on each change of SearchText or
 * Name. MatchDefinitions copies definition names and descriptions onto the current LED's
 * duplications; it runs on construction and on every LED switch. SearchResults must be set before
 * Name or SearchText is assigned, since both setters call Search, which throws on a null
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using Common.Library;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.ViewModels.Concrete.Modules.MLC
{
    public class LogicalPointsViewModel : ViewModelBase
    {
        private LEDDisplayViewModel parentViewModel;
        private ConfigurationObject parentConfigurationObject;
        public ParameterizedRelayCommand<LogicPointDefinition> addLogicPointDuplicationCommand;
        /// <summary>
        /// Starts empty, so a Search run before the database request lists nothing.
        /// </summary>
        List<LogicPointDefinition> logicPointDefinitions = new List<LogicPointDefinition>();
        private string searchText = "";
        private string name = "LED";
        private SafeObservableCollection<LEDViewModel> ledViewModels;
        private SafeObservableCollection<LogicPointDefinition> searchResults;
        public ParameterizedRelayCommand<int> switchRepresentedLEDCommand;
        private LEDViewModel currentLED;
        LedGroupViewModel CurrentLedGroup = null;
        int CurrentLedIndex;

        public ParameterizedRelayCommand<LogicPointDefinition> AddLogicPointDuplicationCommand { get => addLogicPointDuplicationCommand; set => SetProperty(ref addLogicPointDuplicationCommand, value); }
        public ParameterizedRelayCommand<int> SwitchRepresentedLEDCommand { get => switchRepresentedLEDCommand; set => SetProperty(ref switchRepresentedLEDCommand, value); }

        public LEDDisplayViewModel ParentViewModel { get => parentViewModel; set => SetProperty(ref parentViewModel, value); }
        public ConfigurationObject ParentConfigurationObject { get => parentConfigurationObject; set => SetProperty(ref parentConfigurationObject, value); }
        public string SearchText
        {
            get => searchText;
            set
            {
                SetProperty(ref searchText, value);
                Search();
            }
        }
        public string Name
        {
            get => name;
            set
            {
                SetProperty(ref name, value);
                // Setting Name also re-filters, so switching LED reapplies the current search
                // text.
                Search();
            }
        }
        public SafeObservableCollection<LEDViewModel> LedViewModels { get => ledViewModels; set => SetProperty(ref ledViewModels, value); }
        public SafeObservableCollection<LogicPointDefinition> SearchResults { get => searchResults; set => SetProperty(ref searchResults, value); }
        public LEDViewModel CurrentLED { get => currentLED; set => SetProperty(ref currentLED, value); }


        public LogicalPointsViewModel(LEDViewModel ledVM)
        {
            ParentConfigurationObject = ledVM.ParentViewModel.Parent;

            // FirstOrDefault gives null for an LED outside every group, and the reads of
            // CurrentLedGroup.LEDs below then throw.
            CurrentLedGroup = ledVM.ParentViewModel.LedGroups.FirstOrDefault(x => x.LEDs.Contains(ledVM));

            // This must exist before Name is set below, because that setter runs Search, which
            // throws on a null SearchResults. At that point the definitions are still the empty
            // initial list.
            SearchResults = new SafeObservableCollection<LogicPointDefinition>();


            LedViewModels = CurrentLedGroup.LEDs;
            CurrentLED = ledVM;
            CurrentLedIndex = CurrentLedGroup.LEDs.ToList().FindIndex(l => l == ledVM);

            Name = $"LED {CurrentLedIndex + 1}";
            
            // Definitions are requested by the type name of the LED display's parent object, for
            // the OUTPUT logic point type (the points that drive tracks and LEDs).
            logicPointDefinitions = LogicPointDatabaseConnection.instance.RequestLogicPointList(ParentConfigurationObject.GetType().Name, LOGIC_POINT_TYPE.OUTPUT);


            // Replaces the empty list that Search left after the Name assignment with every loaded
            // definition.
            SearchResults = new SafeObservableCollection<LogicPointDefinition>(logicPointDefinitions);

            // The LED shown has its duplications refreshed from the database;
            // SwitchRepresentedLED calls this too.
            MatchDefinitions();

            AddLogicPointDuplicationCommand = new ParameterizedRelayCommand<LogicPointDefinition>(AddLogicPointDuplication);
            SwitchRepresentedLEDCommand = new ParameterizedRelayCommand<int>(SwitchRepresentedLED);
        }

        private void SwitchRepresentedLED(int value)
        {
            CurrentLedIndex += value;
            CurrentLedIndex = MathUtils.LimitToRange(CurrentLedIndex, 0, ledViewModels.Count - 1);
            // The shown LED changes before MatchDefinitions runs, so the refresh applies to the
            // new LED. The Name assignment after it then re-runs Search.
            CurrentLED = ledViewModels[CurrentLedIndex];
            MatchDefinitions();
            Name = $"LED {CurrentLedIndex + 1}";
        }

        /// <summary>
        /// Refreshes each duplication on the current LED from the definition with the same Number.
        /// List.Find takes the first match, and a duplication whose number has no definition keeps
        /// its stored Name and Description. Example: a duplication numbered 17 takes the name and
        /// description of definition 17.
        /// </summary>
        private void MatchDefinitions()
        {
            foreach (LogicalPointDuplication logicPoint in CurrentLED.RepresentedLED.LogicalPointDuplications)
            {
                var definitionLogicPoint = logicPointDefinitions.Find(x => x.Number == logicPoint.Number);
                if (definitionLogicPoint != null)
                {
                    logicPoint.Name = definitionLogicPoint.Name;
                    logicPoint.Description = definitionLogicPoint.Description;
                }
            }
        }

        private void AddLogicPointDuplication(LogicPointDefinition obj)
        {
            // A null command parameter is ignored.
            if(obj == null) return;

            // The new duplication starts non-negated. Nothing checks for an existing duplication
            // with the same Number, so picking one definition twice adds it twice.
            LogicalPointDuplication newLP = new LogicalPointDuplication
            {
                Name = obj.Name,
                Description = obj.Description,
                Number = obj.Number,
                IsNegation = false,
            };

            CurrentLED.RepresentedLED.LogicalPointDuplications.Add(newLP);
        }

        /// <summary>
        /// With an empty SearchText, SearchResults becomes a new collection of all definitions.
        /// Otherwise the cleared collection keeps definitions whose number starts with the text, or
        /// whose description or name contains it, ignoring case. Example: "12" matches numbers 12
        /// and 1205 but not 312, unless the name or description holds "12".
        /// </summary>
        private void Search()
        {
            if (SearchResults == null) throw new NullReferenceException("SearchResults cannot be null");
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
