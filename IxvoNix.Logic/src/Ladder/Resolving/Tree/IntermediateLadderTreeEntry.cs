/*
 * Mutable tree entry used while the ladder is being reduced. On top of LadderTreeEntry it keeps
 * predecessor and successor sets, which the tree constructor rewires as it merges entries. Because
 * these are HashSets, adding the same link twice has no effect. ToString gives the target's type
 * name and header, or an empty string when there is no target.
 */
using System.Collections.Generic;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public class IntermediateLadderTreeEntry : LadderTreeEntry
    {
        public HashSet<IntermediateLadderTreeEntry> Preceeding { get; }

        public HashSet<IntermediateLadderTreeEntry> Following { get; }

        private const int DEFAULT_FOLLOWING_PRECEEDING_CAPACITY = 10;

        public IntermediateLadderTreeEntry()
        {
            Preceeding = new HashSet<IntermediateLadderTreeEntry>(DEFAULT_FOLLOWING_PRECEEDING_CAPACITY);
            Following = new HashSet<IntermediateLadderTreeEntry>(DEFAULT_FOLLOWING_PRECEEDING_CAPACITY);
        }

        public override string ToString()
        {
            return Target != null
                ? $"{Target.GetType().Name}, {Target.Header}"
                : string.Empty;
        }
    }
}
