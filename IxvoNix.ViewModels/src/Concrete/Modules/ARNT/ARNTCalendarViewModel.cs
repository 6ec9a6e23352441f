/*
 * Presents one ARNT calendar, taken from the parent's configuration object, as a tree of
 * selectable entry groups and lets the user add, edit, delete and generate entries. UpdateGroups
 * rebuilds the tree from the calendar's entries whenever the calendar type or entry collection
 * changes. The tree is either per bank, per bank and weekday, per day of the month, or per month
 * and day, depending on the type. Setting CurrentParentGroup cascades into choosing CurrentGroup
 * and a fresh CurrentEntry prototype. New and deleted entries are kept in step across the
 * calendar, the current group and its parent group. Fetching and writing the configuration are
 * passed on to the parent view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.Data;
using CalendarModels = IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarModels;
using CalendarStrategies = IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarStrategies;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
namespace IxvoNix.ViewModels.Concrete.Modules.ARNT
{
    public class ARNTCalendarViewModel : ViewModelBase
    {
        #region NumberOfThings

        private const int MINUTES_IN_HOUR = 60;
        private const int HOURS_IN_DAY = 24;
        private const int DAYS_IN_WEEK = 7;
        private const int DAYS_IN_MONTH = 31;
        private const int MONTHS_IN_YEAR = 12;
        /// <summary>
        /// Drives every per-bank loop below: banks are indexed 0 to 5 and shown as "Bank 1" to
        /// "Bank 6".
        /// </summary>
        private const int NUMBER_OF_BANKS = 6;

        #endregion


        #region PublicProperty
        /// <summary>
        /// Set while ToValue replaces the calendar's entry collection, so that a nested ToValue
        /// call made meanwhile returns without rebuilding again.
        /// </summary>
        private bool _calendarTypeChangeLatch;
        public ARNTViewModel Parent
        {
            get => parent;
            set => SetProperty(ref parent, value);
        }


        public ARNTCalendar RepresentedCalendar
        {
            get => representedCalendar;
            set => SetProperty(ref representedCalendar, value);
        }


        public IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarEnums.VIEW_MODE ViewMode
        {
            get => viewMode;
            set
            {
                // Returns early when the mode is unchanged, so no change notification is raised
                // for an equal value.
                if (value == viewMode) return;

                SetProperty(ref viewMode, value);
            }
        }

        public CalendarEntry CurrentEntry
        {
            get => currentEntry;
            set => SetProperty(ref currentEntry, value);
        }

        public CalendarModels.CalendarEntriesGroup CurrentGroup
        {
            get => currentGroup;
            set
            {
                // Deselects the old group before the swap and selects the new one after it, so at
                // most one group held here is marked selected. Either side may be null.
                CurrentGroup?.Deselect();
                SetProperty(ref currentGroup, value);
                CurrentGroup?.Select();
            }
        }

        public CalendarModels.CalendarEntriesGroup CurrentParentGroup
        {
            get => currentParentGroup;
            set
            {
                // OnParentGroupChanged runs only when SetProperty reports a real change.
                // Re-assigning the same parent group therefore does not reset CurrentGroup.
                if (SetProperty(ref currentParentGroup, value))
                {
                    OnParentGroupChanged();
                }
            }
        }

        public bool EditMode
        {
            get => editMode;
            set => SetProperty(ref editMode, value);
        }

        public CalendarEntry EditEntry
        {
            get => editEntry;
            set => SetProperty(ref editEntry, value);
        }

        public SafeObservableCollection<CalendarModels.CalendarEntriesGroup> ParentGroups
        {
            get => parentGroups;
            set => SetProperty(ref parentGroups, value);
        }


        #endregion

        #region Commands

        public RelayCommand AddNewEntryCommand
        {
            get; set;
        }

        public ParameterizedRelayCommand<CalendarEntry> EditEntryCommand
        {
            get; set;
        }

        public ParameterizedRelayCommand<List<CalendarEntry>> DeleteEntriesCommand
        {
            get; set;
        }

        public ParameterizedRelayCommand<CalendarEntry> DeleteEntryCommand
        {
            get; set;
        }

        public RelayCommand AcceptEditCommand
        {
            get; set;
        }

        public RelayCommand CancelEditCommand
        {
            get; set;
        }

        public AsyncRelayCommand FetchCalendarConfigurationCommand
        {
            get; set;
        }

        public AsyncRelayCommand WriteCalendarConfigurationCommand
        {
            get; set;
        }

        public ParameterizedRelayCommand<int> GenerateEntriesCommand
        {
            get; set;
        }


        public ParameterizedRelayCommand<CalendarModels.CalendarEntriesGroup> SelectGroupCommand
        {
            get; set;
        }


        #endregion

        #region Fields
        private ARNTViewModel parent;
        private ARNTCalendar representedCalendar;
        private CalendarEnums.VIEW_MODE viewMode;
        private CalendarEntry currentEntry;
        private CalendarModels.CalendarEntriesGroup currentGroup;
        private CalendarModels.CalendarEntriesGroup currentParentGroup;
        private bool editMode;
        private CalendarEntry editEntry;
        private SafeObservableCollection<CalendarModels.CalendarEntriesGroup> parentGroups;

        #endregion

        #region Constructor

        public ARNTCalendarViewModel(ARNTViewModel parent)
        {
            Parent = parent;
            // The parent's ConfObj must be an ARNT_MLG. Otherwise the as-cast yields null and
            // reading Calendar throws.
            RepresentedCalendar = (parent.ConfObj as ARNT_MLG).Calendar;
            // Every later change to the calendar's CalendarType or Entries property is routed back
            // here to rebuild the group tree.
            RepresentedCalendar.PropertyChanged += (sender, e) => OnCalendarUpdated(e);

            CurrentEntry = new CalendarEntry();
            ParentGroups = new SafeObservableCollection<CalendarModels.CalendarEntriesGroup>();

            // On a new instance these properties are still null, so each ??= assigns its command.
            AddNewEntryCommand ??= new RelayCommand(AddEntry);
            AcceptEditCommand ??= new RelayCommand(EditAccept);
            CancelEditCommand ??= new RelayCommand(EditCancel);

            WriteCalendarConfigurationCommand ??= new AsyncRelayCommand(WriteCalendarConfiguration);
            FetchCalendarConfigurationCommand ??= new AsyncRelayCommand(FetchCalendarConfiguration);

            SelectGroupCommand ??= new ParameterizedRelayCommand<CalendarModels.CalendarEntriesGroup>(ChangeCurrentGroup);

            GenerateEntriesCommand ??= new ParameterizedRelayCommand<int>(GenerateEntries);

            EditEntryCommand ??= new ParameterizedRelayCommand<CalendarEntry>(EditExistingEntry);

            DeleteEntriesCommand ??= new ParameterizedRelayCommand<List<CalendarEntry>>(DeleteEntries);
            DeleteEntryCommand ??= new ParameterizedRelayCommand<CalendarEntry>(DeleteEntry);

            // Builds the initial group tree. For a calendar type UpdateGroups does not handle,
            // ParentGroups stays empty and CurrentGroup stays null.
            UpdateGroups();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates in a fixed order and stops at the first failure: a missing group, a duplicate,
        /// a non-positive voltage, then the 900-entry limit. Only then does it stamp the group
        /// prototype on a clone of CurrentEntry. The form's CurrentEntry is never inserted itself,
        /// so it can be reused for the next entry.
        /// </summary>
        private void AddEntry()
        {
            if (CurrentGroup is null)
            {
                Reporter.LogError($"Error while trying to add new entry to calendar in ARNTCalendarViewModel, CurrentGroup was null");
                Reporter.StatusError(UserMessages.AddEntryToCalendarFailedTryBankChange);
                return;
            }

            var newEntry = CurrentEntry.DeepClone();

            //Check for duplicate time and prototype match
            if (CurrentGroup.CheckForDuplicates(newEntry))
            {
                Reporter.StatusError(UserMessages.CalendarEntryForTimeAlreadyExists);
                return;
            }

            if (newEntry.TargetVoltage <= 0)
            {
                Reporter.StatusError(UserMessages.VoltageMustBeGreaterThanZero);
                return;
            }

            if (RepresentedCalendar.Entries.Count >= 900)
            {
                Reporter.StatusError(UserMessages.EntriesLimitExceeded);
                return;
            }

            //Apply prototype
            newEntry.ApplyPrototype(CurrentGroup.Prototype);
            newEntry.TotalFiveMinutesSpans = newEntry.TotalFiveMinutesSpans; //This is necessary to get rid of ugly edge cases with the calendar sorting, etc.

            // The same entry object goes into the calendar, the selected group and, when they
            // differ, its parent group. For example, in a weekly calendar it goes into the weekday
            // group and its bank group. This keeps DeleteEntry's search by parent group able to
            // find it.
            RepresentedCalendar.Entries.Add(newEntry);
            CurrentGroup.Entries.Add(newEntry);

            if (CurrentGroup != CurrentParentGroup)
            {
                CurrentParentGroup.Entries.Add(newEntry);
            }

            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.CalendarEntryAdded);
        }

        /// <summary>
        /// Deletes each entry one by one. The plural status message is shown only for more than one
        /// entry; a single or empty list reports the singular message.
        /// </summary>
        private void DeleteEntries(List<CalendarEntry> entries)
        {
            foreach (var entry in entries)
            {
                DeleteEntry(entry);
            }

            if (entries.Count > 1)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.CalendarEntriesRemoved);
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.CalendarEntryRemoved);
            }

        }

        /// <summary>
        /// Searches the parent groups for the first one that holds the entry. It removes the entry
        /// there, then from each of that parent's child groups, then from the calendar, and stops.
        /// An entry found in no parent group stays in the calendar.
        /// </summary>
        private void DeleteEntry(CalendarEntry entry)
        {
            foreach (var parentGroup in ParentGroups)
            {
                if (parentGroup.Entries.Remove(entry))
                {
                    foreach (var @group in parentGroup.Groups)
                    {
                        @group.Entries.Remove(entry);
                    }
                    RepresentedCalendar.Entries.Remove(entry);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the template entry a group stamps onto new entries. Defaults are bank 0, day 1,
        /// January, with inductance as the coil measurement type.
        /// </summary>
        private CalendarEntry GetPrototype(int bank = 0, int day = 1, CalendarEnums.MONTH month = CalendarEnums.MONTH.JANUARY)
        {
            return new CalendarEntry
            {
                CoilMeasurementType = CalendarEnums.COIL_MEASUREMENT_TYPE.Inductance,
                Bank = bank,
                Day = day,
                Month = month,
            };
        }

        #endregion

        #region Updaters

        /// <summary>
        /// Reacts only to CalendarType and Entries changes; any other calendar property is ignored
        /// here.
        /// </summary>
        private void OnCalendarUpdated(PropertyChangedEventArgs e)
        {

            if (e.PropertyName == nameof(RepresentedCalendar.CalendarType))
            {
                UpdateOnCalendarTypeChange();
                return;
            }

            if (e.PropertyName == nameof(RepresentedCalendar.Entries))
            {
                UpdateOnNewData();
            }
        }

        /// <summary>
        /// Switching back to the type the calendar was fetched with asks the parent to retranslate
        /// the calendar. Any other type discards the current entries. Either way the group tree is
        /// rebuilt for the new type.
        /// </summary>
        private void UpdateOnCalendarTypeChange()
        {
            if (RepresentedCalendar.CalendarType == RepresentedCalendar.FetchedCalendarType)
            {
                Parent.RetranslateCalendar();
            }
            else
            {
                RepresentedCalendar.Entries.Clear();
            }

            UpdateGroups();
        }

        private void UpdateOnNewData()
        {
            // A daily calendar shown in Banks mode is moved to Daily mode before the groups are
            // rebuilt.
            if (RepresentedCalendar.CalendarType == CalendarEnums.CALENDAR_TYPE.DAILY && ViewMode == CalendarEnums.VIEW_MODE.Banks)
            {
                ViewMode = CalendarEnums.VIEW_MODE.Daily;
            }

            UpdateGroups();
        }



        private void UpdateGroups()
        {
            // Calendar types without a case leave the current group tree untouched.
            switch (RepresentedCalendar.CalendarType)
            {
                default:
                    return;
                case CalendarEnums.CALENDAR_TYPE.VALUE:
                    ToValue();
                    return;

                case CalendarEnums.CALENDAR_TYPE.DAILY:
                    ToDaily();
                    return;

                case CalendarEnums.CALENDAR_TYPE.MONTHLY:
                    ToMonthly();
                    return;

                case CalendarEnums.CALENDAR_TYPE.WEEKLY:
                    ToWeekly();
                    return;

                case CalendarEnums.CALENDAR_TYPE.YEARLY:
                    ToYearly();
                    return;

            }
        }

        #endregion

        #region Groups

        /// <summary>
        /// A group outside the current parent first makes its owner the current parent, which
        /// throws if no parent group owns it. That assignment cascades through OnParentGroupChanged
        /// and briefly selects the owner's first child. The following assignment then overrides
        /// that choice with the requested group and loads its prototype into CurrentEntry.
        /// </summary>
        private void ChangeCurrentGroup(CalendarModels.CalendarEntriesGroup inGroup)
        {
            if (inGroup is null) return;
            if (!CurrentParentGroup.Groups.Contains(inGroup) && CurrentParentGroup != inGroup)
            {
                CurrentParentGroup = FindParent(inGroup) ?? throw new Exception($"Calendar group was not found in any parent groups. " +
                                                                                 $"ViewMode is {ViewMode}, " +
                                                                                 $"Calendar Type is {RepresentedCalendar.CalendarType}");
            }
            CurrentGroup = inGroup;
            CurrentEntry = inGroup.GetPrototype();
        }

        //Is used for banks to select bank of entries in the calendar grid
        private void OnParentGroupChanged()
        {
            // Picks the parent's first child group, or the parent itself when it has no children,
            // as in the bank-only trees of ToValue and ToDaily.
            if (CurrentParentGroup is null) return;
            var groupToSet = CurrentParentGroup.Groups.FirstOrDefault();
            ChangeCurrentGroup(groupToSet ?? CurrentParentGroup);
        }

        /// <summary>
        /// Returns the parent group that either is the given group or directly contains it, or null
        /// when none does. Only one level of children is searched.
        /// </summary>
        private CalendarModels.CalendarEntriesGroup FindParent(CalendarModels.CalendarEntriesGroup group)
        {
            foreach (var parent in ParentGroups)
            {
                if (parent == group || parent.Groups.Contains(group))
                {
                    return parent;
                }
            }

            return null;
        }

        #endregion

        #region Generators

        /// <summary>
        /// Gives each bank exactly one entry: the first existing entry for that bank, or a new
        /// CalendarEntry(i) when there is none. Other entries of the bank are dropped when the
        /// calendar's collection is replaced. For example, entries for banks 0 and 0 and 2 become
        /// one entry each for banks 0 to 5, four of them new.
        /// </summary>
        private void ToValue()
        {
            if (!_calendarTypeChangeLatch)
            {
                _calendarTypeChangeLatch = true;

                var localGroups = new List<CalendarModels.CalendarEntriesGroup>();
                var localEntries = new List<CalendarEntry>(NUMBER_OF_BANKS);
                for (int i = 0; i < NUMBER_OF_BANKS; i++)
                {
                    var entry = RepresentedCalendar.Entries.FirstOrDefault(x => x.Bank == i) ?? new CalendarEntry(i);
                    localEntries.Add(entry);

                    localGroups.Add(new CalendarModels.CalendarEntriesGroup
                    {
                        Entries = new SafeObservableCollection<CalendarEntry>(entry.AsEnumerable()),
                        Prototype = GetPrototype(i, 1),
                        Header = $"Bank {i + 1}"
                    });
                }
              

                RepresentedCalendar.Entries = new SafeObservableCollection<CalendarEntry>(localEntries);

                // The parent group is set before ParentGroups is replaced. This works because the
                // cascade selects the parent itself, so FindParent, which reads ParentGroups, is
                // never reached.
                CurrentParentGroup = localGroups.First();
                ParentGroups = new SafeObservableCollection<CalendarModels.CalendarEntriesGroup>(localGroups);

                _calendarTypeChangeLatch = false;
            }
        }

        /// <summary>
        /// Builds one group per bank, holding that bank's entries in time order, with no child
        /// groups.
        /// </summary>
        private void ToDaily()
        {
            var localGroups = new List<CalendarModels.CalendarEntriesGroup>();
            for (int i = 0; i < NUMBER_OF_BANKS; i++)
            {
                var gr = new CalendarModels.CalendarEntriesGroup
                {
                    Entries = new SafeObservableCollection<CalendarEntry>(RepresentedCalendar.Entries
                        .Where(entry => entry.Bank == i).OrderBy(k => k.Time.ToOADate()).ToList()),
                    Prototype = GetPrototype(i),
                    Header = $"Bank {i + 1}"
                };
                // Each bank group is its own previous group.
                gr.Prev = gr;
                localGroups.Add(gr);
            }

            CurrentParentGroup = localGroups.First();
            ParentGroups = new SafeObservableCollection<CalendarModels.CalendarEntriesGroup>(localGroups);
        }

        /// <summary>
        /// Builds one group per bank with a child group per weekday value, each holding that bank's
        /// entries for the weekday in time order.
        /// </summary>
        private void ToWeekly()
        {
            var localGroups = new List<CalendarModels.CalendarEntriesGroup>();
            for (int i = 0; i < NUMBER_OF_BANKS; i++)
            {
                var mainGroup = new CalendarModels.CalendarEntriesGroup()
                {
                    Entries = new SafeObservableCollection<CalendarEntry>(RepresentedCalendar.Entries
                        .Where(entry => entry.Bank == i)
                        .OrderBy(k => k.Time.ToOADate()).ToList()),
                    Prototype = GetPrototype(i),
                    Header = $"Bank {i + 1}"
                };

                foreach (var dayOfWeek in Enum.GetValues(typeof(CalendarEnums.DAY_OF_THE_WEEK)))
                {
                    var local = mainGroup.Entries
                        .Where(x => x.DayOfWeek == (CalendarEnums.DAY_OF_THE_WEEK)dayOfWeek)
                        .OrderBy(k => k.Time.ToOADate());

                    mainGroup.Groups.Add(new CalendarModels.CalendarEntriesGroup
                    {
                        Header = ((CalendarEnums.DAY_OF_THE_WEEK)dayOfWeek).Description(),
                        Entries = new SafeObservableCollection<CalendarEntry>(local),
                        Prototype = GetPrototype(i, (int)dayOfWeek)
                    });
                }

                // Chains the weekday groups both ways, then closes the chain into a ring. The
                // first weekday's Prev is the last weekday and the last weekday's Next is the
                // first.
                for (int j = 0; j < mainGroup.Groups.Count; j++)
                {
                    if (j > 0) mainGroup.Groups[j].Prev = mainGroup.Groups[j - 1];
                    if (j < mainGroup.Groups.Count - 1) mainGroup.Groups[j].Next = mainGroup.Groups[j + 1];
                }

                mainGroup.Groups.First().Prev = mainGroup.Groups.Last();
                mainGroup.Groups.Last().Next = mainGroup.Groups.First();
                localGroups.Add(mainGroup);
            }

            CurrentParentGroup = localGroups.First();
            ParentGroups = new SafeObservableCollection<CalendarModels.CalendarEntriesGroup>(localGroups);
        }

        /// <summary>
        /// Builds a single parent group holding all entries in time order. Its children are day
        /// groups 1 to 31, each filtered by Day regardless of month or bank.
        /// </summary>
        private void ToMonthly()
        {
            CalendarModels.CalendarEntriesGroup monthlyGroup = new CalendarModels.CalendarEntriesGroup()
            {
                Entries = new SafeObservableCollection<CalendarEntry>(RepresentedCalendar.Entries.OrderBy(k => k.Time.ToOADate())),
                Prototype = GetPrototype()
            };

            for (int i = 1; i <= DAYS_IN_MONTH; i++)
            {
                var local = RepresentedCalendar.Entries.Where(x => x.Day == i).OrderBy(k => k.Time.ToOADate());

                monthlyGroup.Groups.Add(new CalendarModels.CalendarEntriesGroup()
                {
                    Header = $"{i}",
                    Entries = new SafeObservableCollection<CalendarEntry>(local),
                    Prototype = GetPrototype(day: i)
                });
            }

            // Links days 1 to 31 in both directions and wraps day 31 round to day 1.
            for (int i = 0; i < monthlyGroup.Groups.Count; i++)
            {
                if (i > 0) monthlyGroup.Groups[i].Prev = monthlyGroup.Groups[i - 1];
                if (i < monthlyGroup.Groups.Count - 1) monthlyGroup.Groups[i].Next = monthlyGroup.Groups[i + 1];
            }

            monthlyGroup.Groups.First().Prev = monthlyGroup.Groups.Last();
            monthlyGroup.Groups.Last().Next = monthlyGroup.Groups.First();
            CurrentParentGroup = monthlyGroup;
            ParentGroups = new SafeObservableCollection<CalendarModels.CalendarEntriesGroup>(new[] { monthlyGroup });
        }

        /// <summary>
        /// Builds one group per month value with a child group per day of that month. Each month
        /// group holds the entries whose Month matches, in time order.
        /// </summary>
        private void ToYearly()
        {
            var localGroups = new List<CalendarModels.CalendarEntriesGroup>();
            foreach (var month in Enum.GetValues(typeof(CalendarEnums.MONTH)))
            {
                IOrderedEnumerable<CalendarEntry> local = RepresentedCalendar.Entries.Where(k => k.Month == (CalendarEnums.MONTH)month)
                    .OrderBy(k => k.Time.ToOADate());

                var currGroup = new CalendarModels.CalendarEntriesGroup()
                {
                    Header = ((CalendarEnums.MONTH)month).Description(),
                    Entries = new SafeObservableCollection<CalendarEntry>(local)
                };
                currGroup.Groups = new SafeObservableCollection<CalendarModels.CalendarEntriesGroup>();

                // Assumes month values start at zero, so the month number is value plus one. The
                // leap year 2000 is used, so February gets 29 day groups.
                var num = DateTime.DaysInMonth(2000, (int)month + 1);
                for (int i = 1; i <= num; i++)
                {
                    IOrderedEnumerable<CalendarEntry> dayEntries =
                        local.Where(x => x.Day == i).OrderBy(k => k.Time.ToOADate());
                    currGroup.Groups.Add(new CalendarModels.CalendarEntriesGroup()
                    {
                        Header = $"{i}",
                        Entries = new SafeObservableCollection<CalendarEntry>(dayEntries),
                        Prototype = GetPrototype(day: i, month: (CalendarEnums.MONTH)month)
                    });
                }

                for (int j = 0; j < currGroup.Groups.Count; j++)
                {
                    if (j > 0) currGroup.Groups[j].Prev = currGroup.Groups[j - 1];
                    if (j < currGroup.Groups.Count - 1) currGroup.Groups[j].Next = currGroup.Groups[j + 1];
                }

                localGroups.Add(currGroup);

            }

            // Links the day groups across month borders. Each month's first day points back to the
            // previous month's last day, and each month's last day points on to the next month's
            // first day. The year wraps from the last day of the last month to the first day of
            // the first month.
            localGroups[0].Groups[0].Prev = localGroups.Last().Groups.Last();
            localGroups.Last().Groups.Last().Next = localGroups[0].Groups[0];
            for (int i = 0; i < localGroups.Count; i++)
            {
                if (i > 0) localGroups[i].Groups[0].Prev = localGroups[i - 1].Groups.Last();
                if (i < localGroups.Count - 1) localGroups[i].Groups.Last().Next = localGroups[i + 1].Groups[0];
            }

            // Only the first and last month groups are linked to each other; the other month
            // groups get no Prev or Next here.
            localGroups.First().Prev = localGroups.Last();
            localGroups.Last().Next = localGroups.First();

            CurrentParentGroup = localGroups.First();
            ParentGroups = new SafeObservableCollection<CalendarModels.CalendarEntriesGroup>(localGroups);
        }
        #endregion

        #region Edit
        /// <summary>
        /// The edit form works on a deep clone, so the stored entry is untouched until EditAccept
        /// copies the fields back. EditEntry keeps a reference to the original.
        /// </summary>
        private void EditExistingEntry(CalendarEntry obj)
        {
            if (obj is null) return;

            EditMode = true;
            EditEntry = obj;
            CurrentEntry = obj.DeepClone();
        }

        private void EditCancel()
        {
            EditMode = false;
            EditEntry = null;
            // Reads CurrentGroup.Prototype, so a current group must be selected when editing is
            // cancelled.
            CurrentEntry = CurrentGroup.Prototype.DeepClone();
        }

        private void EditAccept()
        {
            // With either entry missing nothing is copied and edit mode stays on.
            if (CurrentEntry is not null && EditEntry is not null)
            {
                // The original object is updated in place. It stays in the same calendar and group
                // collections, and no group tree rebuild is started here.
                EditEntry.Bank = CurrentEntry.Bank;
                EditEntry.CoilMeasurementType = CurrentEntry.CoilMeasurementType;
                EditEntry.Day = CurrentEntry.Day;
                EditEntry.Month = CurrentEntry.Month;
                EditEntry.TargetVoltage = CurrentEntry.TargetVoltage;
                EditEntry.Time = CurrentEntry.Time;

                EditMode = false;
                EditEntry = null;
                CurrentEntry = CurrentGroup.Prototype.DeepClone();
            }

        }
        #endregion

        #region GenerateEntries

        /// <summary>
        /// Generation of the requested number of entries is delegated entirely to the calendar
        /// generation strategy, which works directly on the represented calendar.
        /// </summary>
        private void GenerateEntries(int numberOfEntriesToGenerate)
        {
            CalendarStrategies.CalendarEntriesGenerationStrategy.Generate(RepresentedCalendar, numberOfEntriesToGenerate);
        }

        #endregion

        /// <summary>
        /// The parent view model performs the fetch. The view is refreshed through the calendar's
        /// change notifications rather than here.
        /// </summary>
        private async Task FetchCalendarConfiguration()
        {
            await Parent.FetchCalendarConfiguration();
        }

        /// <summary>
        /// The parent view model writes the configuration, including this calendar, to the target.
        /// </summary>
        private async Task WriteCalendarConfiguration()
        {
            await Parent.WriteCalendarConfiguration();
        }
    }
}
