/*
 * Holds a headed group of calendar entries with child groups, a selection flag and a prototype
 * entry that is deep-cloned on request. Groups link to neighbours through Next and Prev, and the
 * two lookup methods walk that chain past empty groups to find the nearest entry by
 * TotalFiveMinutesSpans. The Searching flag marks a walk in progress on this group.
 */
using Common.Library;
using System;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarModels
{
    public class CalendarEntriesGroup : ObservableModel
    {
        private string header;
        private SafeObservableCollection<CalendarEntry> entries;
        private CalendarEntry prototype;
        private bool isSelected;
        private SafeObservableCollection<CalendarEntriesGroup> groups;
        /// <summary>
        /// While set, a walk that loops back to this group returns null instead of recursing
        /// forever.
        /// </summary>
        private bool Searching;

        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }
        public SafeObservableCollection<CalendarEntry> Entries
        {
            get => entries;
            set => SetProperty(ref entries, value);
        }
        public CalendarEntry Prototype
        {
            get => prototype;
            set => SetProperty(ref prototype, value);
        }
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
        public SafeObservableCollection<CalendarEntriesGroup> Groups
        {
            get => groups;
            set => SetProperty(ref groups, value);
        }
        public CalendarEntriesGroup Next { get; set; }
        public CalendarEntriesGroup Prev { get; set; }

        public CalendarEntriesGroup()
        {
            Groups = new SafeObservableCollection<CalendarEntriesGroup>();
            Entries = new SafeObservableCollection<CalendarEntry>();
        }

        public CalendarEntriesGroup(string _header)
        {
            Header = _header;
            Groups = new SafeObservableCollection<CalendarEntriesGroup>();
            Entries = new SafeObservableCollection<CalendarEntry>();
        }

        public void Select() => IsSelected = true;

        public void Deselect() => IsSelected = false;

        /// <summary>
        /// Each call returns a fresh copy, so editing it leaves Prototype unchanged.
        /// </summary>
        public CalendarEntry GetPrototype() => Cloner.DeepClone(Prototype);

        public CalendarEntry GetPreceeding()
        {
            CalendarEntry preceeding = null;
            if (!Searching && Prev != null)
            {
                Searching = true;
                if (Prev.Entries.Count > 0)
                {
                    // Takes the previous group's latest entry, e.g. spans 12 and 30 give the entry
                    // with 30.
                    preceeding = Prev.Entries.OrderByDescending(x => x.TotalFiveMinutesSpans).FirstOrDefault();
                }
                else
                {
                    // An empty previous group passes the search further back, ending with null at
                    // the chain's start.
                    preceeding = Prev.GetPreceeding();
                }
            }
            // Cleared on every exit so the next call can search again.
            Searching = false;
            return preceeding;
        }

        public CalendarEntry GetFollowing()
        {
            CalendarEntry following = null;
            if (!Searching && Next != null)
            {
                Searching = true;
                if (Next.Entries.Count > 0)
                {
                    // Takes the next group's earliest entry; First is safe because Count was
                    // checked.
                    following = Next.Entries.OrderBy(x => x.TotalFiveMinutesSpans).First();
                }
                else
                {
                    following = Next.GetFollowing();
                }
            }
            Searching = false;
            return following;
        }

        /// <summary>
        /// A duplicate is an entry whose Time equals the given entry's Time exactly; an empty group
        /// returns false.
        /// </summary>
        public bool CheckForDuplicates(CalendarEntry entry)
        {
            if(Entries.Count <= 0)
            {
                return false;
            }
            return Entries.Any(x => DateTime.Compare(x.Time,entry.Time) == 0);
        }
    }
}
