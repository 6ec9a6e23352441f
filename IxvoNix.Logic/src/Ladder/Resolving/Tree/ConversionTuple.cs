/*
 * Pairs one GraphNode with one IntermediateLadderTreeEntry. Both are fixed by the constructor,
 * because the properties are get-only.
 */
using IxvoNix.Logic.Ladder.Resolving.Graph;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public class ConversionTuple
    {
        public GraphNode Node { get; }
        public IntermediateLadderTreeEntry Entry { get; }

        public ConversionTuple(GraphNode node, IntermediateLadderTreeEntry entry)
        {
            Node = node;
            Entry = entry;
        }
    }
}
