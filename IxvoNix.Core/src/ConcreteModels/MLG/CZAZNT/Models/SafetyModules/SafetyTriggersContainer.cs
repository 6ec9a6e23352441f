/*
 * Keeps one trigger mask per safety module and lets whole columns of those masks be ticked at
 * once. Assigning SafetyInfos hands the list to CreateRescaledSafetyInfosCollection, which hashes
 * each entry's Index and Identificator and compares the result with the stored hash. Only when
 * they differ does it replace SafetyMasks with a new SafetyTriggerMask for each non-null entry.
 * ToggleCheck then walks that array and sets one of four enabled flags on every mask. The four Use
 * flags are notifying properties that, like SafetyInfos, are left out of JSON.
 */
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;
using System.Collections.Generic;
using System.Linq;


namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules
{
    /// <summary>
    /// Holds one mask per known safety module. The masks are rebuilt only when the assigned module
    /// list actually changes.
    /// </summary>
    public class SafetyTriggersContainer : TriggersContainer, IUsesSafetyList, IBatchCheckable
    {
        private SafetyTriggerMask[] safetyMasks;
        public SafetyTriggerMask[] SafetyMasks
        {
            get => safetyMasks;
            private set => SetProperty(ref safetyMasks, value);
        }

        private bool useExcitements;
        [JsonIgnore]
        public bool UseExcitements
        {
            get => useExcitements;
            set => SetProperty(ref useExcitements, value);
        }

        private bool useSignalization;
        [JsonIgnore]
        public bool UseSignalization
        {
            get => useSignalization;
            set => SetProperty(ref useSignalization, value);
        }

        private bool useTurnOffs;
        [JsonIgnore]
        public bool UseTurnOffs
        {
            get => useTurnOffs;
            set => SetProperty(ref useTurnOffs, value);
        }

        private bool useTrips;
        [JsonIgnore]
        public bool UseTrips
        {
            get => useTrips;
            set => SetProperty(ref useTrips, value);
        }

        [JsonIgnore]
        public IReadOnlyList<SafetyModuleShortInfo> SafetyInfos
        {
            // Write-only: assigning builds SafetyMasks, so read SafetyMasks instead.
            get => throw new System.NotSupportedException("Cannot read from here. Use the other collection");
            set => CreateRescaledSafetyInfosCollection(value);
        }

        public SafetyTriggersContainer(string header) : base(header)
        {
            // An empty array rather than null lets ToggleCheck run before any list is assigned; it
            // then loops zero times.
            SafetyMasks = System.Array.Empty<SafetyTriggerMask>();
        }

        /// <summary>
        /// Starts at 0, while an empty list hashes to 19, so assigning an empty list first still
        /// builds an empty SafetyMasks.
        /// </summary>
        private int _previousCollectionHash;

        private void CreateRescaledSafetyInfosCollection(IReadOnlyList<SafetyModuleShortInfo> list)
        {
            // Skips the rebuild when the index/identificator hash matches, which keeps the user's
            // ticked flags. An equal hash from a different list would also be skipped.
            if (_previousCollectionHash == GetSafetyInfoCollectionHash(list))
                return;

            SafetyMasks = list
                .Where(info => info != null)
                .Select(info => new SafetyTriggerMask(info)).ToArray();

            // Stored only after SafetyMasks is set, so the next assignment is compared with the
            // list that produced the current masks.
            _previousCollectionHash = GetSafetyInfoCollectionHash(list);
        }

        private int GetSafetyInfoCollectionHash(IReadOnlyList<SafetyModuleShortInfo> list)
        {
            // Example: an empty list gives 19; a list holding a single null entry gives 19 * 31 +
            // 0 = 589.
            int hash = 19;
            
            // A null list throws NullReferenceException here, before any masks are touched.
            foreach (var info in list)
                hash = hash * 31 + (info == null ? 0 : info.Index.GetHashCode() + info.Identificator.GetHashCode());

            return hash;
        }

        /// <summary>
        /// index picks the column: 0 excitement, 1 signalization, 2 turn-off, 3 trip. Any other
        /// value changes nothing.
        /// </summary>
        public void ToggleCheck(bool state, int index = 0)
        {
            foreach(var mask in SafetyMasks)
            {
                switch(index)
                {
                    case 0:
                        mask.ExcitementEnabled.Prop = state;
                        // Inside the switch, continue moves straight on to the next mask.
                        continue;
                    case 1:
                        mask.SignalizationEnabled.Prop = state;
                        continue;
                    case 2:
                        mask.TurnOffEnabled.Prop = state;
                        continue;
                    case 3:
                        mask.TripEnabled.Prop = state;
                        continue;
                }
            }
        }
    }
}
