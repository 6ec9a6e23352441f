/*
 * Vertex of the ladder graph. It holds its kind, an optional element, mutable predecessor and
 * successor lists, and a settable Group number. The constructor requires an element for contact,
 * function and coil vertices and throws ArgumentException without one; other kinds may have a null
 * element. Both lists start empty with capacity 10, which is only an initial size and not a limit.
 */
using IxvoNix.Logic.Ladder.Base;
using System;
using System.Collections.Generic;

namespace IxvoNix.Logic.Ladder.Resolving.Graph
{
    public class GraphNode
    {
        public GraphNodeType Type { get; }

        public LadderElement Element { get; }

        public List<GraphNode> Preceeding { get; }

        public List<GraphNode> Following { get; }

        public long Group { get; set; }

        private const int DEFAULT_FOLLOWING_PRECEEDING_CAPACITY = 10;

        public GraphNode(GraphNodeType type, LadderElement element = null)
        {
            if (element == null && (type == GraphNodeType.ContactVertex || type == GraphNodeType.FunctionVertex || type == GraphNodeType.CoilVertex))
                throw new ArgumentException("Selected type requires element");

            Type = type;
            Element = element;
            Preceeding = new List<GraphNode>(DEFAULT_FOLLOWING_PRECEEDING_CAPACITY);
            Following = new List<GraphNode>(DEFAULT_FOLLOWING_PRECEEDING_CAPACITY);
        }
    }
}
