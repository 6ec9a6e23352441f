/*
 * Pairs a numeric id with a ladder tree entry; the constructor sets both, and both stay publicly
 * settable.
 */
using System.Windows.Controls;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public class HelperVariableDefinition
    {
        public int Id { get;set; }

        public LadderTreeEntry Entry { get; set; }

        public HelperVariableDefinition(int id, LadderTreeEntry entry)
        {
            Id = id;
            Entry = entry;
        }
    }
}
