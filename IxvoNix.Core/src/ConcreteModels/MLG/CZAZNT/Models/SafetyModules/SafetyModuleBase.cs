using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    /// <summary>
    /// One protection function (safety module) of a CZAZ-NT device, held as the six half-pages of
    /// its device slot. Page 0 carries the module identificator (bytes 1-2), the function
    /// identificator (3-4), the function index (5-6) and the flag word (7-8); bit 0 of the flags
    /// makes the function visible to the user, bit 1 enables it and bit 2 selects the action type.
    /// A function may have several levels (stages) of the same type: they form a chain linked by
    /// Next and Previous, numbered from 1, and each level takes a slot of its own.
    /// </summary>
    public class SafetyModuleBase : ConfigurationObject
    {
        /// <summary>
        /// Half-pages of one safety module slot.
        /// </summary>
        public const int HALF_PAGES_COUNT = 6;

        /// <summary>
        /// Length of one half-page record: 16 data bytes from offset 1.
        /// </summary>
        public const int HALF_PAGE_LENGTH = 22;

        private const string SAFETY_MODULES_TABLE = "CZAZNT_SAFETY_MODULES";

        private static readonly object _catalogueLock = new object();
        private static Dictionary<int, SafetyModuleIdentificator> _catalogue;

        private ushort moduleIdentificator;
        private ushort functionIdentificator;
        private ushort functionIndex;
        private string ident;
        private bool isUserVisible;
        private bool isEnabled;
        private ushort actionType;
        private int level = 1;
        private SafetyModuleBase next;
        private SafetyModuleBase previous;

        public ushort ModuleIdentificator
        {
            get => moduleIdentificator;
            set => SetProperty(ref moduleIdentificator, value);
        }

        /// <summary>
        /// The kind of protection function; it decides the class and the page layout.
        /// </summary>
        public ushort FunctionIdentificator
        {
            get => functionIdentificator;
            set => SetProperty(ref functionIdentificator, value);
        }

        /// <summary>
        /// One-based number of the device slot; 0xFFFF marks a module not yet placed in a slot.
        /// </summary>
        public ushort FunctionIndex
        {
            get => functionIndex;
            set => SetProperty(ref functionIndex, value);
        }

        /// <summary>
        /// The short name of the function from the catalogue.
        /// </summary>
        public string Ident
        {
            get => ident;
            set => SetProperty(ref ident, value);
        }

        public bool IsUserVisible
        {
            get => isUserVisible;
            set => SetProperty(ref isUserVisible, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public ushort ActionType
        {
            get => actionType;
            set => SetProperty(ref actionType, value);
        }

        /// <summary>
        /// The number of this level in its chain, from 1.
        /// </summary>
        public int Level
        {
            get => level;
            set => SetProperty(ref level, value);
        }

        /// <summary>
        /// The following level of the same function, or null for the last one.
        /// </summary>
        public SafetyModuleBase Next
        {
            get => next;
            set => SetProperty(ref next, value);
        }

        /// <summary>
        /// The preceding level of the same function, or null for the first one.
        /// </summary>
        public SafetyModuleBase Previous
        {
            get => previous;
            set => SetProperty(ref previous, value);
        }

        /// <summary>
        /// This level and the levels that follow it.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<SafetyModuleBase> Levels => EnumerateLevels();

        public SafetyModuleBase()
        {
            Children = new SafeObservableCollection<ConfigurationObject>();
            NumConfigurationHalfPages = HALF_PAGES_COUNT;
        }

        /// <summary>
        /// An empty page set of one safety module slot.
        /// </summary>
        public static List<byte[]> CreateNewBasis()
        {
            return Enumerable.Range(0, HALF_PAGES_COUNT).Select(i => new byte[HALF_PAGE_LENGTH]).ToList();
        }

        /// <summary>
        /// The catalogue entry of a function identificator, read from the database table
        /// CZAZNT_SAFETY_MODULES, or null when it has none.
        /// </summary>
        public static SafetyModuleIdentificator GetInfo(int id)
        {
            lock (_catalogueLock)
            {
                if (_catalogue == null)
                {
                    var rows = IxvoNixDatabaseConnection.Read<SafetyModuleIdentificator>(SAFETY_MODULES_TABLE).ToArray();
                    // An empty read (no database open yet) is not kept, so a later call reads
                    // again.
                    if (rows.Length == 0)
                    {
                        return null;
                    }

                    _catalogue = new Dictionary<int, SafetyModuleIdentificator>();
                    foreach (var row in rows)
                    {
                        if (!_catalogue.ContainsKey(row.Id))
                        {
                            _catalogue.Add(row.Id, row);
                        }
                    }
                }

                return _catalogue.TryGetValue(id, out var info) ? info : null;
            }
        }

        /// <summary>
        /// True when both are levels of one function: the same class and function identificator.
        /// </summary>
        public static bool CompareType(SafetyModuleBase first, SafetyModuleBase second)
        {
            if (first == null || second == null)
            {
                return false;
            }

            return first.GetType() == second.GetType() && first.FunctionIdentificator == second.FunctionIdentificator;
        }

        /// <summary>
        /// The last level of the chain this level belongs to.
        /// </summary>
        public SafetyModuleBase GetLastInChain()
        {
            var current = this;
            while (current.Next != null)
            {
                current = current.Next;
            }
            return current;
        }

        /// <summary>
        /// Appends a level of the same function at the end of the chain, numbered one above the
        /// last level. False, and nothing linked, when the module is of another type or already
        /// linked.
        /// </summary>
        public bool AddLevel(SafetyModuleBase module)
        {
            if (!CompareType(this, module) || module.Previous != null || module.Next != null || ReferenceEquals(module, this))
            {
                return false;
            }

            var last = GetLastInChain();
            module.Previous = last;
            module.Level = last.Level + 1;
            last.Next = module;
            return true;
        }

        /// <summary>
        /// This level followed by every next level of the chain.
        /// </summary>
        public IEnumerable<SafetyModuleBase> EnumerateLevels()
        {
            for (var current = this; current != null; current = current.Next)
            {
                yield return current;
            }
        }
    }
}
