/*
 * Turns a ladder graph into one binary expression tree per subnetwork. First the graph is split
 * into subnetworks, and each graph node gets a single shared IntermediateLadderTreeEntry; links
 * and auxiliary-variable ids are copied onto these entries. Each subnetwork is then reduced in
 * passes: pass-through connectors are spliced out, and serial and parallel pairs are merged into
 * reduction entries whose Left and Right hold the pair. When only a chain remains, it is folded
 * serially into one root, which is then copied into plain LadderTreeEntry objects.
 */
using Common.Library;
using IxvoNix.Logic.Ladder.Exceptions;
using IxvoNix.Logic.Ladder.Resolving.Graph;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public class LadderTreeConstructor
    {
        /// <summary>
        /// Returns the trees in subnetwork order.
        /// </summary>
        public LadderTree[] Construct(LadderGraph graphOriginal)
        {
            // The reduction counter is shared across subnetworks, so names continue between them:
            // if the first subnetwork uses v1 to v4, the second starts at v5. ToArray makes the
            // lazy Select run in order, which the shared counter needs.
            int reductionFunctionIndex = 1;
            var (subnetworks, helpers) = _subnetworksService.DivideGraph(graphOriginal);
            // Built once over all subnetworks, so a graph node reached from several sources maps
            // to a single entry.
            Dictionary<GraphNode, IntermediateLadderTreeEntry> nodesDictionary = CreateGraphToTreeEntryElementsDictionary(subnetworks);
            return subnetworks.Select((LadderGraph subnet) =>
            {
                return ConstructLadderBinaryTreeForSubnetwork(subnet, helpers, nodesDictionary, ref reductionFunctionIndex);

            })
            .ToArray();
        }

        /// <summary>
        /// Works only on the intermediate entries in nodesDictionary; the GraphNode objects are
        /// read but never changed here.
        /// </summary>
        private LadderTree ConstructLadderBinaryTreeForSubnetwork(LadderGraph subnetwork,
                                                                  AuxiliaryVariableDefinition<GraphNode>[] helpers,
                                                                  Dictionary<GraphNode, IntermediateLadderTreeEntry> nodesDictionary,
                                                                  ref int reductionFunctionIndex)
        {
            // Index 0 is the subnetwork's source entry, because the enumeration yields the start
            // node before any of its successors.
            IntermediateLadderTreeEntry rootOriginal = ConvertGraphElementsToTreeElements(subnetwork, nodesDictionary, helpers)[0];

            // These lists collect the auxiliary variable ids met while merging.
            List<Guid> functionsAuxiliaryVariables = new List<Guid>(16);
            List<Guid> coilsWithFALLAuxiliaryVariables = new List<Guid>(16);

            // Passes repeat until a full pass merges nothing, because each merge can expose new
            // serial or parallel pairs.
            bool reduced = true;
            while (reduced)
            {
                reduced = false;

                // The walk from the root is redone on every pass, because earlier merges replaced
                // entries with reduction nodes. Distinct drops the repeats left by nodes that are
                // reachable through several paths.
                List<IntermediateLadderTreeEntry> elements = GetElementsFromGraph(rootOriginal, anyElement)
                        .Distinct()
                        .ToList();

                RemoveRedundandConnectorNodes(elements);

                // Candidates have exactly one predecessor and one successor and are not coils,
                // which leaves out the source, coils and branch or join points. A reduction built
                // from two candidates also has one predecessor and one successor, so it stays a
                // candidate.
                List<IntermediateLadderTreeEntry> elementsWithoutLadderSources = GetElementsFromGraph(rootOriginal, hasOneInputAndOneOutputIsNotCoil)
                    .Distinct()
                    .ToList();

                // Example: in source→A→B→coil, A's only successor is B and B's only predecessor is
                // A. They become v1 with Left A and Right B, and the chain becomes source→v1→coil.
                while (TryGetTwoVerticesConnectedSerially(elementsWithoutLadderSources.ToArray(), out var nodes))
                {
                    /*
                     * We need to change references in LadderNetwork.Tree.
                     * Entries containing the element are rediected to new Reduction element.
                    */
                    IntermediateLadderTreeEntry reductionNode = ReduceLogicAndChangeReferences(nodes, EntryConnectionType.Serial, reductionFunctionIndex++);

                    // When the first merged entry already produces an auxiliary variable, its id
                    // is recorded and also set as its output id.
                    if (nodes.Item1.IsAuxiliaryVariableInput)
                    {
                        coilsWithFALLAuxiliaryVariables.Add(nodes.Item1.AuxiliaryVariableInputId);
                        nodes.Item1.AuxiliaryVariableOutputId = nodes.Item1.AuxiliaryVariableInputId;   // update to enable dependency
                    }

                    // The new node goes to the front so the next search tries it early, and the
                    // merged pair leaves the candidate list.
                    elementsWithoutLadderSources.Insert(0, reductionNode);
                    elementsWithoutLadderSources.Remove(nodes.Item1);
                    elementsWithoutLadderSources.Remove(nodes.Item2);
                    reduced = true;
                }

                // Parallel candidates share their single predecessor and single successor: P→A→F
                // together with P→B→F becomes P→v2→F.
                while (TryGetTwoVerticesConnectedParallel(elementsWithoutLadderSources.ToArray(), out var nodes1))
                {
                    IntermediateLadderTreeEntry reductionNode = ReduceLogicAndChangeReferences(nodes1, EntryConnectionType.Parallel, reductionFunctionIndex++);

                    // Both members share this predecessor, so taking it from Item1 is enough.
                    var precedingVertex = nodes1.Item1.Preceeding.First();
                    // The shared branch point falls into one of three cases. If it already carries
                    // an auxiliary id, that id is reused. If it is not the source, it gets a new
                    // Guid. If it is the source, no auxiliary variable is assigned. In the first
                    // two cases the reduction node, and any branch that passes the function test
                    // below, get that id as their output id.
                    if (precedingVertex.IsAuxiliaryVariableInput)
                    {
                        Guid auxiliaryVariable = precedingVertex.AuxiliaryVariableInputId;
                        if (isFunctionOrFunctionReductionVertex(nodes1.Item2))
                        {
                            functionsAuxiliaryVariables.Add(auxiliaryVariable);
                            nodes1.Item2.AuxiliaryVariableOutputId = auxiliaryVariable;
                        }
                        reductionNode.AuxiliaryVariableOutputId = auxiliaryVariable;
                    }
                    else if (precedingVertex.Type != EntryType.Source)
                    {
                        Guid auxiliaryVariable = Guid.NewGuid();
                        precedingVertex.AuxiliaryVariableInputId = auxiliaryVariable;
                        if (isFunctionOrFunctionReductionVertex(nodes1.Item1))
                        {
                            functionsAuxiliaryVariables.Add(auxiliaryVariable);
                            nodes1.Item1.AuxiliaryVariableOutputId = auxiliaryVariable;
                        }
                        if (isFunctionOrFunctionReductionVertex(nodes1.Item2))
                        {
                            functionsAuxiliaryVariables.Add(auxiliaryVariable);
                            nodes1.Item2.AuxiliaryVariableOutputId = auxiliaryVariable;
                        }
                        reductionNode.AuxiliaryVariableOutputId = auxiliaryVariable;
                    }

                    elementsWithoutLadderSources.Insert(0, reductionNode);
                    elementsWithoutLadderSources.Remove(nodes1.Item1);
                    elementsWithoutLadderSources.Remove(nodes1.Item2);
                    reduced = true;
                }
            }

            // After reductions settle, what remains should be the source followed by one chain; the
            // source stays in the tree, where the rules take it as the start of the rung.
            var elementsInTree = GetElementsFromGraph(rootOriginal, anyElement)
                    .Distinct()
                    .ToList();

            // If we are lucky we can get connector only tree
            // That means solution is parallel and can easily calculate true order
            // Furthermore - we are sure on now that tree does not contains any subnetwork elements and connectors all ready removed
            if (elementsInTree.All(connectSerially))
            {
                // Example: the chain source→v3→coil is listed in that order. (source, v3) becomes
                // v4, then (v4, coil) becomes v5, leaving one entry whose Left is v4 and whose
                // Right is the coil.
                while (TryGetTwoVerticesConnectedSerially(elementsInTree.ToArray(), out var vertices))
                {
                    IntermediateLadderTreeEntry reduction = ReduceLogicAndChangeReferences(vertices, EntryConnectionType.Serial, reductionFunctionIndex++);
                    elementsInTree.Insert(1, reduction);
                    elementsInTree.Remove(vertices.Item1);
                    elementsInTree.Remove(vertices.Item2);
                }

                // If more than one entry is left, the chain could not be folded completely, and
                // this is reported as a CompilerException.
                if (elementsInTree.Count != 1)
                {
                    throw new CompilerException("Nie udało się skompilować programu.");
                }
            }
            else
            {
                // If an entry still has more than one predecessor or successor after the
                // reductions, the rung cannot be folded, so compilation fails here as well.
                throw new CompilerException("Nie udało się skompilować programu.");
            }

            // Only the single remaining entry is converted into the final tree.
            return CreateLadderTree(elementsInTree.First(), null, null);
        }

        /// <summary>
        /// Splices out each connector that has one predecessor and one successor by linking those
        /// two neighbours directly. A connector that produces an auxiliary variable is kept. One
        /// that consumes a variable first hands its output id to its successor. A spliced connector
        /// keeps its own links but can no longer be reached from the root, so the next walk leaves
        /// it out.
        /// </summary>
        private void RemoveRedundandConnectorNodes(List<IntermediateLadderTreeEntry> allElementsInTree)
        {
            // A lazy filter over the list; it works while links change because the list itself is
            // never modified here.
            var connectors = allElementsInTree.Where(x => x.Type == EntryType.Connector);

            foreach (var connector in connectors)
            {
                if (hasOneInputAndOneOutputIsNotCoil(connector)
                    && !connector.IsAuxiliaryVariableInput)
                {
                    var preceedingNode = connector.Preceeding.First();
                    var followingNode = connector.Following.First();

                    if (connector.IsAuxiliaryVariableOutput)
                    {
                        followingNode.AuxiliaryVariableOutputId = connector.AuxiliaryVariableOutputId;
                    }

                    preceedingNode.Following.Remove(connector);
                    followingNode.Preceeding.Remove(connector);

                    preceedingNode.Following.Add(followingNode);
                    followingNode.Preceeding.Add(preceedingNode);

                }
            }

        }

        /// <summary>
        /// Tworzy drzewo stanow, które posluży symulacji
        /// </summary>
        LadderTree CreateLadderTree(IntermediateLadderTreeEntry root,
                                    List<AuxiliaryVariableDefinition<IntermediateLadderTreeEntry>> l_R,
                                    List<AuxiliaryVariableDefinition<IntermediateLadderTreeEntry>> l_A)
        {
            // Walks Left and Right from the root. Distinct is required because ToDictionary throws
            // on a duplicate key, and an entry shared by two branches would be yielded twice.
            var nodes = GetElementsFromTree(root, anyElement).Cast<IntermediateLadderTreeEntry>().Distinct().ToArray();

            // Each intermediate entry gets exactly one LadderTreeEntry copy, so children shared in
            // the intermediate tree stay shared in the copy.
            Dictionary<IntermediateLadderTreeEntry, LadderTreeEntry> elements = nodes.ToDictionary(x => x, x => new LadderTreeEntry(x));

            foreach (var element in nodes)
            {
                // Children are wired in a second loop, once every copy exists, by looking up each
                // child's copy in the dictionary.
                elements[element].Left = element.Left != null ? elements[element.Left as IntermediateLadderTreeEntry] : null;
                elements[element].Right = element.Right != null ? elements[element.Right as IntermediateLadderTreeEntry] : null;
            }

            return new LadderTree(elements[root], Enumerable.Empty<AuxiliaryVariableDefinition<LadderTreeEntry>>(), Enumerable.Empty<AuxiliaryVariableDefinition<LadderTreeEntry>>());
        }

        /// <summary>
        /// Get all elements in Tree
        /// </summary>
        IEnumerable<LadderTreeEntry> GetElementsFromTree(LadderTreeEntry root, Func<LadderTreeEntry, bool> evaluator)
        {
            // Pre-order walk: the root first, then the whole left subtree, then the right subtree.
            if (root == null)
                yield break;

            if (evaluator(root))
                yield return root;

            foreach (var leaf in GetElementsFromTree(root.Left, evaluator))
                yield return leaf;

            foreach (var leaf in GetElementsFromTree(root.Right, evaluator))
                yield return leaf;
        }


        /// <summary>
        /// Collapse logic that client using provide = will yield new node that is combination of that.
        /// New node is transparent to dependency on both elements.
        /// </summary>
        static IntermediateLadderTreeEntry ReduceLogicAndChangeReferences((IntermediateLadderTreeEntry Item1, IntermediateLadderTreeEntry Item2) pair, EntryConnectionType connectionType, int id)
        {
            // The reduction node takes Item1's predecessors and Item2's successors, and then every
            // neighbour is redirected to it. The pair drops out of later walks along Following but
            // stays reachable through Left and Right. For example, id 3 gives the name v3.
            IntermediateLadderTreeEntry reductionNode = new IntermediateLadderTreeEntry()
            {
                Name = $"v{id}",
                ReductionId = id,
                Type = EntryType.LogicReductionVertex,
                ConnectionType = connectionType,
                Target = null
            };

            reductionNode.Left = pair.Item1;
            reductionNode.Right = pair.Item2;

            foreach (var preceeding in pair.Item1.Preceeding)
            {
                reductionNode.Preceeding.Add(preceeding);
            }

            foreach (var following in pair.Item2.Following)
            {
                reductionNode.Following.Add(following);
            }

            if (connectionType == EntryConnectionType.Serial)
            {
                // Serial case: the link from Item1 to Item2 is now inside the reduction, so it is
                // cut.
                pair.Item1.Following.Remove(pair.Item2);
                pair.Item2.Following.Remove(pair.Item1);

                foreach (var preceeding in pair.Item1.Preceeding)
                {
                    preceeding.Following.Remove(pair.Item1);
                    preceeding.Following.Add(reductionNode);
                }

                foreach (var following in pair.Item2.Following)
                {
                    following.Preceeding.Remove(pair.Item2);
                    following.Preceeding.Add(reductionNode);
                }
            }
            else if (connectionType == EntryConnectionType.Parallel)
            {
                // Parallel case: both members share their neighbours, so each neighbour drops its
                // links to both and gains one link to the reduction.
                foreach (var preceeding in pair.Item1.Preceeding)
                {
                    preceeding.Following.Remove(pair.Item1);
                    preceeding.Following.Remove(pair.Item2);
                    preceeding.Following.Add(reductionNode);
                }

                foreach (var following in pair.Item2.Following)
                {
                    following.Preceeding.Remove(pair.Item2);
                    following.Preceeding.Remove(pair.Item1);
                    following.Preceeding.Add(reductionNode);
                }
            }

            return reductionNode;
        }

        /// <summary>
        /// Returns the first matching pair. Only pairs in which Item1 comes earlier in the array
        /// than Item2 are tested.
        /// </summary>
        private bool TryGetTwoVerticesConnectedParallel(IntermediateLadderTreeEntry[] elements, out (IntermediateLadderTreeEntry, IntermediateLadderTreeEntry) pair)
        {
            foreach (var couple in EnumerateAllPosibleDistinctPairs(elements))
            {
                var entryOne = couple.Item1;
                var entryTwo = couple.Item2;

                // For the one-in, one-out candidates passed in here, each set holds a single
                // member, so SequenceEqual compares, for example, {P} with {P} and {F} with {F}.
                if (entryOne.Preceeding.SequenceEqual(entryTwo.Preceeding)
                    && entryOne.Following.SequenceEqual(entryTwo.Following))
                {
                    pair = (entryOne, entryTwo);
                    return true;
                }
            }

            pair = default;
            return false;
        }

        /// <summary>
        /// Matches when Item1's only successor is Item2 and Item2's only predecessor is Item1.
        /// Because only earlier-then-later pairs are tried, the predecessor has to appear first in
        /// the array.
        /// </summary>
        private bool TryGetTwoVerticesConnectedSerially(IntermediateLadderTreeEntry[] elements, out (IntermediateLadderTreeEntry, IntermediateLadderTreeEntry) pair)
        {
            foreach (var couple in EnumerateAllPosibleDistinctPairs(elements))
            {
                var entryOne = couple.Item1;
                var entryTwo = couple.Item2;

                if ((entryOne.Following.Count == 1 && entryTwo.Preceeding.Count == 1)
                    && entryOne.Following.First() == entryTwo
                    && entryTwo.Preceeding.First() == entryOne)
                {
                    pair = (entryOne, entryTwo);
                    return true;
                }
            }

            pair = default;
            return false;
        }

        /// <summary>
        /// Yields each unordered pair once, with the earlier element first: [a, b, c] gives (a, b),
        /// (a, c), (b, c).
        /// </summary>
        private static IEnumerable<(T, T)> EnumerateAllPosibleDistinctPairs<T>(T[] elements) =>
                elements.SelectMany(entryOne => GetOtherElements(elements, entryOne),
                                    (entryOne, entryTwo) => (entryOne, entryTwo));

        /// <summary>
        /// Returns the elements after entryOne; the last element gets none. For example, with
        /// length 3 and index 0, the segment starts at index 1 and has count 2.
        /// </summary>
        private static IEnumerable<T> GetOtherElements<T>(T[] elements, T entryOne)
        {
            var index = Array.IndexOf(elements, entryOne);
            if (index >= elements.Length - 1)
            {
                return Enumerable.Empty<T>();
            }
            return new ArraySegment<T>(elements, index + 1, elements.Length - index - 1);
        }

        /// <summary>
        /// Used both to pick reduction candidates and to decide which connectors to splice. Coil
        /// entries never qualify, even with one link in each direction.
        /// </summary>
        private readonly Func<IntermediateLadderTreeEntry, bool> hasOneInputAndOneOutputIsNotCoil = (e) => e.Preceeding.Count == 1 && e.Following.Count == 1 && !(e.Type == EntryType.Coil);

        /// <summary>
        /// Evaluates to true
        /// </summary>
        private readonly Func<LadderTreeEntry, bool> anyElement = (e) => true;

        /// <summary>
        /// Decides which parallel-merged branches also receive the auxiliary variable id as their
        /// output id.
        /// </summary>
        private readonly Func<IntermediateLadderTreeEntry, bool> isFunctionOrFunctionReductionVertex = (IntermediateLadderTreeEntry e) => e.Type == EntryType.FunctionReductionVertex || e.Type == EntryType.Function;
        /// <summary>
        /// Decides whether what remains after reduction is a plain chain, by testing both link
        /// counts with TestRange(0, 1).
        /// </summary>
        private readonly Func<IntermediateLadderTreeEntry, bool> connectSerially = (IntermediateLadderTreeEntry e) => e.Preceeding.Count.TestRange(0, 1)
                        && e.Following.Count.TestRange(0, 1);

        /// <summary>
        /// Gets all elements in Graph
        /// </summary>
        IEnumerable<IntermediateLadderTreeEntry> GetElementsFromGraph(IntermediateLadderTreeEntry element, Func<IntermediateLadderTreeEntry, bool> evaluator)
        {
            // Depth-first pre-order walk over Following that keeps no visited set. An entry
            // reachable by several paths is yielded once per path, which is why callers apply
            // Distinct, and the links must not form a cycle.
            if (evaluator(element))
                yield return element;

            foreach (var item in element.Following)
                foreach (var elements in GetElementsFromGraph(item, evaluator))
                    yield return elements;
        }

        #region Graph To Ladder

        /// <summary>
        /// Splits the input graph into subnetworks and auxiliary variable definitions.
        /// </summary>
        private readonly LadderSubnetsService _subnetworksService = new LadderSubnetsService();

        /// <summary>
        /// Converts network graph to parse tree.
        /// </summary>
        IntermediateLadderTreeEntry[] ConvertGraphElementsToTreeElements(LadderGraph graphOriginal, Dictionary<GraphNode, IntermediateLadderTreeEntry> nodesDictionary, AuxiliaryVariableDefinition<GraphNode>[] helpers)
        {
            // For each helper, the entry for its Output node produces the id and gets it as its
            // input id; the entry for its Input node consumes the id and gets it as its output id.
            // Helpers whose nodes are not in the dictionary are skipped. Running this again for
            // each subnetwork writes the same values again.
            foreach (var item in helpers)
            {
                if (nodesDictionary.TryGetValue(item.Output, out var aux_variable_generating_tree_entry))
                {
                    aux_variable_generating_tree_entry.AuxiliaryVariableInputId = item.Id;
                }

                if (nodesDictionary.TryGetValue(item.Input, out var aux_variable_consuming_tree_entry))
                {
                    aux_variable_consuming_tree_entry.AuxiliaryVariableOutputId = item.Id;
                }
            }

            // ToArray drives the lazy walk, which adds links as it goes; the HashSets stop
            // repeated visits from duplicating links.
            return EnumerateFollowingAndCreateEntriesWithReferences(graphOriginal.Source, nodesDictionary)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// Creates backbone tree stracture for dependensies creation.
        /// </summary>
        private Dictionary<GraphNode, IntermediateLadderTreeEntry> CreateGraphToTreeEntryElementsDictionary(IEnumerable<LadderGraph> graphs)
        {
            // Creates one entry for each GraphNode before any links are set, so the later link
            // copying can look up any neighbour.
            var conversionElements = new Dictionary<GraphNode, IntermediateLadderTreeEntry>(128);

            void EnumerateFollowingAndPopulateConversionTupleElements(GraphNode node)
            {
                // The ContainsKey guard converts each node only once and stops the walk at nodes
                // already seen.
                if (!conversionElements.ContainsKey(node))
                {
                    conversionElements.Add(node, CreateLadderTreeEntryFromGraphNodeWithoutReferences(node));

                    foreach (var following in node.Following)
                    {
                        EnumerateFollowingAndPopulateConversionTupleElements(following);
                    }
                }
            }

            foreach (var graph in graphs)
            {
                EnumerateFollowingAndPopulateConversionTupleElements(graph.Source);
            }

            return conversionElements;
        }

        /// <summary>
        /// Enumerates following and create and link tree items with references. 
        /// </summary>
        IEnumerable<IntermediateLadderTreeEntry> EnumerateFollowingAndCreateEntriesWithReferences(GraphNode node, Dictionary<GraphNode, IntermediateLadderTreeEntry> elements)
        {
            // Yields the start node first and then its successors depth-first, which puts the
            // source at index 0.
            yield return CreateLadderTreeEntryFromGraphNodeWithReferences(node, elements); ;

            foreach (var following in node.Following)
            {
                foreach (var x in EnumerateFollowingAndCreateEntriesWithReferences(following, elements))
                {
                    yield return x;
                }
            }
        }

        /// <summary>
        /// Creates tree node item from given graph node. 
        /// </summary>
        IntermediateLadderTreeEntry CreateLadderTreeEntryFromGraphNodeWithReferences(GraphNode node, Dictionary<GraphNode, IntermediateLadderTreeEntry> elements)
        {
            // The indexer throws KeyNotFoundException if a neighbour was not registered by
            // CreateGraphToTreeEntryElementsDictionary.
            var e = elements[node];

            foreach (var item in node.Preceeding)
            {
                e.Preceeding.Add(elements[item]);
            }

            foreach (var item in node.Following)
            {
                e.Following.Add(elements[item]);
            }

            return e;
        }

        IntermediateLadderTreeEntry CreateLadderTreeEntryFromGraphNodeWithoutReferences(GraphNode node)
        {
            // Takes Target and Type from the node; links are added later by
            // CreateLadderTreeEntryFromGraphNodeWithReferences.
            var type = ResolveEntryType(node.Type);
            return new IntermediateLadderTreeEntry()
            {
                Target = node.Element,
                ConnectionType = EntryConnectionType.None,
                Type = type,
                Name = type.Description()
            };
        }

        EntryType ResolveEntryType(GraphNodeType type)
        {
            switch (type)
            {
                case GraphNodeType.SourceVertex:
                    return EntryType.Source;
                case GraphNodeType.ContactVertex:
                    return EntryType.Contact;
                case GraphNodeType.CoilVertex:
                    return EntryType.Coil;
                case GraphNodeType.FunctionVertex:
                    return EntryType.Function;
                // Every node type not listed above becomes a Connector, which
                // RemoveRedundandConnectorNodes may later splice out.
                default: return EntryType.Connector;
            }
        }

        #endregion

    }

}
