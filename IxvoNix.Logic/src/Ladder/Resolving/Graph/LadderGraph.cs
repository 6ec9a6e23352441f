/*
 * Wraps the start node from which a ladder graph is walked through Following links.
 */
namespace IxvoNix.Logic.Ladder.Resolving.Graph
{
    public class LadderGraph
    {
        public GraphNode Source { get; }

        public LadderGraph(GraphNode startNode)
        {
            Source = startNode;
        }
    }
}
