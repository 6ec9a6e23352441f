/*
 * Turns a two-dimensional grid of ladder elements into a linked graph of nodes rooted at a single
 * source vertex. Construct runs fixed stages. Cells become nodes, and adjacent connectors and
 * fillers are flood-filled into numbered groups. Contacts and coils are linked to their left and
 * right cells, and each connector group is collapsed into one shared node. A loop check follows,
 * then pass-through and dead-end connector nodes are removed. The stages share the GraphNode grid
 * and each node's Group, Preceeding and Following members, so each stage relies on the state left
 * by the ones before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Common.Library;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Exceptions;
using IxvoNix.Logic.Ladder.Resolving.Graph;

namespace IxvoNix.Logic.Ladder.Resolving
{
    public class LadderGraphConstructor
    {
        /// <summary>
        /// Grouping must run before linking, because the unify step inside
        /// ConnectNodesOnGraphDiagram merges connectors by the Group values it sets. A
        /// GraphConstructorException from the loop check, or a NotSupportedException for an unknown
        /// element, reaches the caller and no graph is returned.
        /// </summary>
        public LadderGraph Construct(LadderElement[,] diagram)
        {
            GraphNode[,] graphDiagram = ConvertDiagramElementsToGraphNodes(diagram);
            FindAndMergeAllAdjacentConnectors(graphDiagram);
            ConnectNodesOnGraphDiagram(graphDiagram);
            return new LadderGraph(FindSourceNode(graphDiagram));
        }

        /// <summary>
        /// Walks depth-first along Following and adds three spaces of offset per level, so a node
        /// reachable along several paths is visited once per path.
        /// </summary>
        private void WriteGraphToOutputWindow(GraphNode node, string offset = "")
        {
            foreach (var n in node.Following)
            {
                WriteGraphToOutputWindow(n, offset + "   ");
            }
        }

        private string GetNodeInfo(GraphNode node)
        {
            // Nodes without an element, such as the source vertex and the shared connector nodes
            // made during unification, show "Connector" as their header.
            return $"{node.Type}: F:{node.Element?.Header ?? "Connector"}";
        }
        
        /// <summary>
        /// ConvertDiagramElementsToGraphNodes puts the shared source vertex in column 0 of every
        /// row, so the first cell checked, [0,0], already holds it. The throw is reached when the
        /// grid has no cells.
        /// </summary>
        private GraphNode FindSourceNode(GraphNode[,] graphDiagram)
        {
            for (var row = graphDiagram.GetLowerBound(0); row <= graphDiagram.GetUpperBound(0); row++)
            {
                for (var column = graphDiagram.GetLowerBound(1); column <= graphDiagram.GetUpperBound(1); column++)
                {
                    GraphNode node = graphDiagram[row, column];
                    if (node.Type == GraphNodeType.SourceVertex)
                    {
                        return node;
                    }
                }
            }

            throw new Exception("Could not find soure node.");
        }
        
        //Merge loops of connected Connectors in group
        private void FindAndMergeAllAdjacentConnectors(GraphNode[,] graphDiagram)
        {
            // ObjectIDGenerator gives each node instance one id, and repeated GetId calls on the
            // same node return that id, so ids are stable for the whole scan. Column 0 is skipped,
            // so the source vertex keeps the Group it was created with.
            var idGenerator = new ObjectIDGenerator();
            for (var row = 0; row <= graphDiagram.GetUpperBound(0); row++)
                for (var column = 1; column <= graphDiagram.GetUpperBound(1); column++)
                {
                    // Every connector starts its own flood with its own id, overwriting groups
                    // written by earlier floods. A region therefore ends with the id of the last
                    // cell in row-major order whose flood reaches it. Example: if linked cells
                    // (0,1) and (0,2) each link toward the other, both first get the id of (0,1),
                    // then the flood from (0,2) rewrites both to its id.
                    if (graphDiagram[row, column] != null && graphDiagram[row, column].Type == GraphNodeType.ConnectionVertex)
                        AddAdjecentConnectorOrFillerToGroup(
                            graphDiagram, 
                            idGenerator.GetId(
                                graphDiagram[row, column], out _
                            ), 
                            row, 
                            column, 
                            true
                        );
                    else if (graphDiagram[row, column] != null)
                    {
                        // Contacts, coils and other non-connector nodes get a group of their own,
                        // their object id, which lets later group comparisons tell these nodes
                        // apart.
                        graphDiagram[row, column].Group = idGenerator.GetId(graphDiagram[row, column], out _);
                    }
                }
        }

        /// <summary>
        /// Depth-first flood fill that labels this cell and recurses into each neighbour that links
        /// back toward it. Only the neighbour's connection is tested, not this cell's. A cell
        /// already carrying groupId stops the recursion, which keeps rings of connectors from
        /// recursing forever. start lets the first cell through even if it already has that id.
        /// </summary>
        private void AddAdjecentConnectorOrFillerToGroup(GraphNode[,] graphDiagram, long groupId, int row, int column, bool start=false)
        {
            if (!start && graphDiagram[row, column].Group == groupId) return;

            graphDiagram[row, column].Group = groupId;

            //Up
            if (IsConnectorAndIsConnectedToThis(graphDiagram, row - 1, column, 3))
                AddAdjecentConnectorOrFillerToGroup(graphDiagram, groupId, row - 1, column);

            //Left
            if (IsConnectorAndIsConnectedToThis(graphDiagram, row, column - 1, 2))
                AddAdjecentConnectorOrFillerToGroup(graphDiagram, groupId, row, column - 1);

            //Right
            if (IsConnectorAndIsConnectedToThis(graphDiagram, row, column + 1, 0))
                AddAdjecentConnectorOrFillerToGroup(graphDiagram, groupId, row, column + 1);

            //Below
            if (IsConnectorAndIsConnectedToThis(graphDiagram, row + 1, column, 1))
                AddAdjecentConnectorOrFillerToGroup(graphDiagram, groupId, row + 1, column);
        }

        //If it is a connector it checks for connection.
        //If it is a filler and direction is horizontal then it returns true
        private bool IsConnectorAndIsConnectedToThis(GraphNode[,] graphDiagram, int row, int column, int direction)
        {
            // Treats cells beyond the last row and last column as outside the grid, matching the
            // scan limits used elsewhere.
            if (row < 0 || row > graphDiagram.GetUpperBound(0) ||
                column < 0 || column > graphDiagram.GetUpperBound(1))
                return false;

            // A null cell, a cell holding anything but a Connector, or a Connector whose type is
            // zero gives isConnector false.
            var connectorP = graphDiagram[row, column]?.Element as Connector;
            // direction is a bit index into the neighbour's Connector type. The cell above is
            // tested with 3, the cell to the left with 2, the cell to the right with 0 and the
            // cell below with 1, so each test reads the neighbour's bit for the side facing the
            // caller.
            var isConnector = connectorP != null && (byte) connectorP.Type != 0x0 &&
                              BitUtils.IsBitSet((byte) connectorP.Type, direction);

            // A filler is counted only when it is the left or right neighbour (directions 0 and
            // 2). A filler directly above or below is not pulled into the group.
            var isFilling = graphDiagram[row, column]?.Element is Filler && (direction == 0 || direction == 2);

            return isConnector || isFilling;
        }

        /// <summary>
        /// The loop check needs the unified shared nodes, since it inspects each one's neighbours.
        /// Pruning runs after it, so a looped graph is rejected before any connector is bypassed.
        /// </summary>
        private void ConnectNodesOnGraphDiagram(GraphNode[,] graphDiagram)
        {
            ConnectCoilsAndContactsToAdjecentConnectors(graphDiagram);
            UnifyConnectorsWithSameGroupToSingleReference(graphDiagram);
            if (ThereIsLoopInConnection(graphDiagram))
            {
                throw new GraphConstructorException("Wykryto pętle połączeń.");
            }

            RemoveUnnecessaryConnectors(graphDiagram);
        }

        /// <summary>
        /// Example: a contact whose left and right cells fall in the same connector group becomes
        /// both predecessor and follower of that group's shared node. Its group then appears in
        /// both arrays and true is returned. GetAllConnectorNodes is lazy, so each connector is
        /// checked as soon as it is yielded, and returning true ends the walk there.
        /// </summary>
        private bool ThereIsLoopInConnection(GraphNode[,] graphDiagram)
        {
            var sourceNode = FindSourceNode(graphDiagram);
            foreach (var node in GetAllConnectorNodes(sourceNode))
            {
                var predecessorGroups = node.Preceeding.Select(x => x.Group).ToArray();
                var followingGroups   = node.Following.Select(x => x.Group).ToArray();
                if (predecessorGroups.Intersect(followingGroups).Count() > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A connector with exactly one input and one output is bypassed by linking its two
        /// neighbours directly: contact A → connector → coil B becomes A → B. A connector with one
        /// input and no output is a dead end and is unlinked from its input. Connectors that branch
        /// or join are kept.
        /// </summary>
        private void RemoveUnnecessaryConnectors(GraphNode[,] graphDiagram)
        {
            var sourceNode = FindSourceNode(graphDiagram);
            // ToArray fixes the set before any Following list is edited, since a lazy walk over
            // lists that Remove and ConnectNodes change would fail. DistinctBy on Group is needed
            // because a node reachable along several paths is yielded once per path.
            var connectorNodes = GetAllConnectorNodes(sourceNode).DistinctBy(x => x.Group).ToArray();

            foreach (var node in connectorNodes)
            {
                if (node.Following.Count == 1 && node.Preceeding.Count == 1)
                {
                    var leftNode  = node.Preceeding[0];
                    var rightNode = node.Following[0];

                    leftNode.Following.Remove(node);
                    rightNode.Preceeding.Remove(node);
                    ConnectNodes(leftNode, rightNode);
                }
                else if (node.Following.Count == 0 && node.Preceeding.Count == 1)
                {
                    node.Preceeding[0].Following.Remove(node);
                }
            }
        }

        /// <summary>
        /// Depth-first over Following from the given node. Only reachable nodes are found, and the
        /// search continues past each connector, so connectors further along are yielded too.
        /// </summary>
        private IEnumerable<GraphNode> GetAllConnectorNodes(GraphNode graphNode)
        {
            foreach (var node in graphNode.Following)
            {
                if (node.Type == GraphNodeType.ConnectionVertex)
                {
                    yield return node;
                }

                foreach (var n in GetAllConnectorNodes(node))
                {
                    yield return n;
                }
            }
        }

        private void UnifyConnectorsWithSameGroupToSingleReference(GraphNode[,] graphDiagram)
        {
            // Grouping covers connector nodes only. Coils and contacts keep their own nodes, so
            // links between them stay as they are.
            var allElements = GetAllNodes(graphDiagram).Where(x => x.Type != GraphNodeType.SourceVertex)
                                          .ToArray();
            var nonConnectors = allElements.Where(
                x =>
                    x.Type == GraphNodeType.CoilVertex || x.Type == GraphNodeType.ContactVertex
            ).ToArray();

            var groupedConnectors = allElements.Where(x => x.Type == GraphNodeType.ConnectionVertex)
                                               .GroupBy(c => c.Group);

            foreach (var connectorsGroup in groupedConnectors)
            {
                // The shared node has no element and carries the group's id, so group comparisons
                // treat it like its members. The old connector nodes stay in the grid, but
                // contacts and coils are relinked to this node instead of them.
                var commonNode = new GraphNode(GraphNodeType.ConnectionVertex, null) {Group = connectorsGroup.Key};
                foreach (var connector in connectorsGroup)
                {
                    foreach (var contactOrCoil in nonConnectors)
                    {
                        // A member found among a contact's or coil's predecessors makes that
                        // contact or coil a follower of the shared node. A member found among its
                        // followers makes it a predecessor.
                        if (SwitchNodeInCollectionIfExists(contactOrCoil.Preceeding, connector, commonNode))
                            commonNode.Following.Add(contactOrCoil);
                        if (SwitchNodeInCollectionIfExists(contactOrCoil.Following, connector, commonNode))
                            commonNode.Preceeding.Add(contactOrCoil);
                    }
                }
            }
        }

        /// <summary>
        /// Remove drops only the first match and the shared node is appended at the end, so list
        /// order can change. The result tells the caller whether a swap took place.
        /// </summary>
        private bool SwitchNodeInCollectionIfExists(List<GraphNode> collection, GraphNode nodeToSwitch, GraphNode commonNode)
        {
            if (collection.Contains(nodeToSwitch))
            {
                collection.Remove(nodeToSwitch);
                collection.Add(commonNode);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Yields occupied cells row by row. The source vertex appears once per row because every
        /// row holds the same instance, which is why callers filter it out by type.
        /// </summary>
        private IEnumerable<GraphNode> GetAllNodes(GraphNode[,] graphDiagram)
        {
            for (var row = graphDiagram.GetLowerBound(0); row <= graphDiagram.GetUpperBound(0); row++)
            {
                for (var column = graphDiagram.GetLowerBound(1); column <= graphDiagram.GetUpperBound(1); column++)
                {
                    if (graphDiagram[row, column] != null)
                        yield return graphDiagram[row, column];
                }
            }
        }

        /// <summary>
        /// Links each contact or coil to the cell on its left and, unless it sits in the last
        /// column, to the cell on its right. ConnectNodes dereferences both cells, so those
        /// neighbours must be non-null. A contact in column 1 is linked to the source vertex.
        /// </summary>
        private void ConnectCoilsAndContactsToAdjecentConnectors(GraphNode[,] graphDiagram)
        {
            for (var row = 0; row <= graphDiagram.GetUpperBound(0); row++)
            for (var column = 1; column <= graphDiagram.GetUpperBound(1); column++)
            {
                if (graphDiagram[row, column] != null && 
                    (graphDiagram[row, column].Type == GraphNodeType.ContactVertex || 
                    graphDiagram[row, column].Type == GraphNodeType.CoilVertex))
                {
                    ConnectNodes(graphDiagram[row, column - 1], graphDiagram[row, column]);
                    // Skips the right link for the last column, which has no right neighbour.
                    if (column + 1 <= graphDiagram.GetUpperBound(1)) //handling the end of the row
                        ConnectNodes(graphDiagram[row, column], graphDiagram[row, column + 1]);
                }
            }
        }

        private GraphNode[,] ConvertDiagramElementsToGraphNodes(LadderElement[,] diagram)
        {
            // The graph grid has every row of the input and is two columns narrower than the
            // input's upper bound. For a 5x8 input (bounds 4,7) it is 5x6, and the inner columns
            // 1..5 are filled from input columns 1..5.
            var graphDiagramArr = new GraphNode[diagram.GetUpperBound(0) + 1, diagram.GetUpperBound(1) - 1];
            
            // One instance fills column 0 of every row, so all rows start from the same root. Its
            // Group of 1 is never overwritten, because the grouping pass starts at column 1.
            var sourceVertex = new GraphNode(GraphNodeType.SourceVertex, null){Group = 1};
            for (var row = 0; row <= diagram.GetUpperBound(0); row++)
            {
                graphDiagramArr[row, 0] = sourceVertex;
            }
            for (var row = 0; row <= diagram.GetUpperBound(0); row++)
                for (var column = 1; column < diagram.GetUpperBound(1) - 1; column++)
                {
                    // Cells equal to LadderElement.Empty stay null in the graph grid.
                    if (diagram[row, column] != LadderElement.Empty)
                    {
                        graphDiagramArr[row, column] = CreateGraphNodeFromElement(diagram[row, column]);
                    } 
                }

            return graphDiagramArr;
        }

        /// <summary>
        /// Adds the link in both directions. It does not look for an existing link, so a second
        /// call adds the pair again.
        /// </summary>
        private void ConnectNodes(GraphNode leftNode, GraphNode rightNode)
        {
            leftNode.Following.Add(rightNode);
            rightNode.Preceeding.Add(leftNode);
        }

        private GraphNode CreateGraphNodeFromElement(LadderElement ladderElement)
        {
            // Fillers become connection vertices like connectors, so they are grouped and merged
            // together with them.
            if (ladderElement is Connector || ladderElement is Filler)
                return new GraphNode(GraphNodeType.ConnectionVertex, ladderElement);

            return new GraphNode(ResolveElementType(ladderElement), ladderElement);
        }

        private GraphNodeType ResolveElementType(LadderElement element)
        {
            switch (element)
            {
                case Coil _:
                    return GraphNodeType.CoilVertex;
                case Contact _:
                    return GraphNodeType.ContactVertex;
            }

            // Any element that is not a Connector, Filler, Coil or Contact ends up here and aborts
            // Construct.
            throw new NotSupportedException("Unsupported element type");
        }
    }
}
