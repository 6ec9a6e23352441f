/*
 * Splits a ladder graph into independent subnetworks, one per group of paths from the source to a
 * coil. Coils reachable through chains of coils are grouped with the coil before them, and only
 * the first coil of each group gets a traced path from the source. Paths are sorted longest first
 * and grouped when they share the source and its next node. The longest path in a group is rehung
 * under a fresh source, and every other path is cut where it last matches another path and rehung
 * under its own source, with an auxiliary variable recording the cut. Nodes are rewired in place,
 * so the input graph is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Logic.Ladder.Resolving.Graph;
using Common.Library;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public class LadderSubnetsService
    {
        /// <summary>
        /// Coils are recognised only by node type.
        /// </summary>
        private readonly Func<GraphNode, bool> isCoilVertex =
            node => node.Type == GraphNodeType.CoilVertex;

        public (LadderGraph[], AuxiliaryVariableDefinition<GraphNode>[]) DivideGraph(LadderGraph graph)
        {
            // Sorting longest first matters later: FindPathWithMostCommonNodes keeps the first of
            // equal-length paths. The list is materialised because the paths are enumerated
            // several times downstream.
            var groupedPaths = GroupCoilsInGraph(graph.Source)
                .ToList()
                .Select(group => group[0])
                .Select(coil => FindPathToCoilNode(graph, coil))
                .OrderByDescending(path => path.Length)
                .ToList();

            var subnetworks = CreateSubnetworksFromPaths(groupedPaths).ToArray();

            // Base networks carry a null variable, so only detached subnetworks add entries to the
            // second array.
            return (subnetworks.Select(x => x.Item1).ToArray(),
                    subnetworks.Where(x => x.Item2 != null).Select(x => x.Item2).ToArray());
        }

        /// <summary>
        /// Yields each remaining coil together with every coil reachable from it through direct
        /// coil-to-coil links, removing them from the pool so later groups skip them.
        /// </summary>
        private IEnumerable<GraphNode[]> GroupCoilsInGraph(GraphNode source)
        {
            // Distinct is needed because EnumerateGraphNodes yields a node once for every route
            // that reaches it.
            var allCoils = EnumerateGraphNodes(source).Distinct().Where(isCoilVertex).ToList();
            var coilsGroup = new List<GraphNode>(16);

            while (allCoils.Count > 0)
            {
                coilsGroup.Clear();
                var coil = allCoils[0];

                coilsGroup.Add(coil);
                allCoils.Remove(coil);

                foreach (var followingCoil in EnumerateFollowingCoils(coil))
                {
                    coilsGroup.Add(followingCoil);
                    allCoils.Remove(followingCoil);
                }

                // The buffer is reused across iterations, so each group is copied out before it is
                // yielded.
                yield return coilsGroup.ToArray();
            }
        }

        /// <summary>
        /// For a group of three paths sharing the source and its first successor, this yields one
        /// base network and then two detached subnetworks, each paired with its variable.
        /// </summary>
        private IEnumerable<(LadderGraph, AuxiliaryVariableDefinition<GraphNode>)> CreateSubnetworksFromPaths(IEnumerable<GraphNode[]> paths)
        {
            foreach (var pathsWithCommonNodes in GroupPathIfHaveAnyCommonNodes(paths))
            {
                var longestPathInGroup = FindPathWithMostCommonNodes(pathsWithCommonNodes);
                yield return CreateBaseNetwork(longestPathInGroup, pathsWithCommonNodes.ExceptItem(longestPathInGroup));

                foreach (var path in pathsWithCommonNodes.ExceptItem(longestPathInGroup))
                {
                    // The cut point is the last node of the longest prefix this path shares with
                    // any other path in the whole set, not only in its group. For example, S,A,B,C
                    // against S,A,D gives S,A, so the path is cut after A.
                    var longestPathToCommonPoint = FindLongestPathToCommonPoint(path, paths.ExceptItem(path));
                    var commonNodeRoot = new GraphNode(GraphNodeType.SourceVertex, null);
                    var variable = DetachPathFromPointAndCreateVariable(path, longestPathToCommonPoint.Last(), commonNodeRoot);
                    yield return (new LadderGraph(commonNodeRoot), variable);
                }
            }
        }

        /// <summary>
        /// Each successor of the original source that lies on the main path, or neighbours one of
        /// its non-source nodes, gets the new root as its predecessor. The original source's
        /// Following list itself is left as it was.
        /// </summary>
        private (LadderGraph, AuxiliaryVariableDefinition<GraphNode>) CreateBaseNetwork(GraphNode[] mainPath, IEnumerable<GraphNode[]> otherPathsInGroup)
        {
            var currentStart = mainPath.First(x => x.Type == GraphNodeType.SourceVertex);
            var root = new GraphNode(GraphNodeType.SourceVertex, null);
            var nodesToConnectDirectlyToSource = EnumerateNodesThatConnectDirectlyToSource(currentStart.Following, mainPath, otherPathsInGroup);

            root.Following.AddRange(nodesToConnectDirectlyToSource);
            foreach (var nodeToConnectDirectlyToSource in nodesToConnectDirectlyToSource)
            {
                nodeToConnectDirectlyToSource.Preceeding.Remove(currentStart);
                nodeToConnectDirectlyToSource.Preceeding.Add(root);
            }

            return (new LadderGraph(root), null);
        }

        private IEnumerable<GraphNode> EnumerateNodesThatConnectDirectlyToSource(List<GraphNode> nodes,
                                                                                 GraphNode[] currentPath,
                                                                                 IEnumerable<GraphNode[]> paths)
        {
            // Collects the main path's nodes plus every neighbour, either direction, of its
            // non-source nodes; only source successors found in this set move to the new root.
            var connectingNodes = currentPath
                                  .Where(element => element.Type != GraphNodeType.SourceVertex)
                                  .SelectMany(element => element.Following.Concat(element.Preceeding))
                                  .Concat(currentPath)
                                  .Distinct()
                                  .ToArray();
            return nodes.Intersect(connectingNodes);
        }

        /// <summary>
        /// Takes the first unmatched path and collects every path equal to it from the full list.
        /// Matched arrays are then dropped by reference, through the default Except.
        /// </summary>
        private IEnumerable<List<GraphNode[]>> GroupPathIfHaveAnyCommonNodes(IEnumerable<GraphNode[]> paths)
        {
            var notMatchedPaths = paths.ToList();

            while (notMatchedPaths.Count > 0)
            {
                var path = notMatchedPaths.First();
                var foundMatchingPaths = paths.Where(otherPath => CommonElementsInPathsEqualityComparer.Default.Equals(path, otherPath)).ToList();
                notMatchedPaths = notMatchedPaths.Except(foundMatchingPaths).ToList();
                yield return foundMatchingPaths;
            }
        }

        /// <summary>
        /// Paths are equal when their first two nodes are the same instances, meaning the same
        /// source and the same first successor. Paths shorter than two nodes equal nothing, not
        /// even themselves. GetHashCode throws, so this comparer works only where Equals alone is
        /// called.
        /// </summary>
        private class CommonElementsInPathsEqualityComparer : IEqualityComparer<GraphNode[]>
        {
            public static IEqualityComparer<GraphNode[]> Default { get; } = new CommonElementsInPathsEqualityComparer();

            public bool Equals(GraphNode[] path1, GraphNode[] path2)
            {
                if (path1 == null || path2 == null)
                {
                    throw new ArgumentException("Path to compare cannot be null");
                }

                if (path1.Length < 2 || path2.Length < 2)
                {
                    return false;
                }

                return ReferenceEquals(path1[0], path2[0]) &&
                       ReferenceEquals(path1[1], path2[1]);
            }

            public int GetHashCode(GraphNode[] obj) => throw new NotSupportedException();
        }

        /// <summary>
        /// Moves the crossing node's successors that lie on the path, or all its successors if none
        /// do, under the new root and rewires their predecessor links both ways.
        /// </summary>
        private AuxiliaryVariableDefinition<GraphNode> DetachPathFromPointAndCreateVariable(GraphNode[] path, GraphNode pathsCrossing, GraphNode root)
        {
            var nodesFollowingPaths = pathsCrossing.Following.Where(node => path.Contains(node)).ToArray();

            if (nodesFollowingPaths.Length == 0)
            {
                nodesFollowingPaths = pathsCrossing.Following.ToArray();
            }

            foreach (var nodeFollowingPath in nodesFollowingPaths)
            {
                pathsCrossing.Following.Remove(nodeFollowingPath);

                nodeFollowingPath.Preceeding.Remove(pathsCrossing);
                nodeFollowingPath.Preceeding.Add(root);
                root.Following.Add(nodeFollowingPath);
            }

            // The variable pairs the first rehung node with the crossing node. First throws if the
            // crossing node had no successors.
            return new AuxiliaryVariableDefinition<GraphNode>(nodesFollowingPaths.First(), pathsCrossing);
        }

        private GraphNode[] FindLongestPathToCommonPoint(GraphNode[] path, IEnumerable<GraphNode[]> otherPaths)
        {
            // Each candidate is the reference-equal prefix shared with the path. First throws when
            // no other paths are given.
            return otherPaths
                  .Select(otherPath => otherPath
                                      .TakeWhile((node, i) => i < path.Length && ReferenceEquals(node, path[i]))
                                      .ToArray())
                  .OrderByDescending(commonPath => commonPath.Length)
                  .First();
        }

        private GraphNode[] FindPathWithMostCommonNodes(List<GraphNode[]> pathsWithCommonNodes)
        {
            // Ties go to the earlier path because OrderByDescending is stable.
            return pathsWithCommonNodes
                   .OrderByDescending(x => x.Length).First();
        }

        /// <summary>
        /// SearchForPath fills the container nearest-target first, so reversing gives
        /// source-to-coil order. With S-&gt;A-&gt;C and S-&gt;B-&gt;C, the container becomes
        /// C,A,C,B, and Distinct drops the second C, so nodes from both routes are kept.
        /// </summary>
        private GraphNode[] FindPathToCoilNode(LadderGraph graphOriginal, GraphNode coil)
        {
            var path = new List<GraphNode>(128);
            var source = graphOriginal.Source;

            SearchForPath(source, coil, path);

            return path
                   .With(source)
                   .Distinct()
                   .Reverse()
                   .ToArray();
        }

        /// <summary>
        /// Depth-first preorder with no visited set, so shared nodes are yielded once per route
        /// reaching them.
        /// </summary>
        private IEnumerable<GraphNode> EnumerateGraphNodes(GraphNode node)
        {
            yield return node;

            foreach (var followingNode in node.Following)
            {
                foreach (var innerFollowingNode in EnumerateGraphNodes(followingNode))
                {
                    yield return innerFollowingNode;
                }
            }
        }

        /// <summary>
        /// Explores every successor even after a match, and adds a child after its subtree reaches
        /// the target. All routes to the target are therefore recorded; the target is added by its
        /// parent, and the start node never by this method.
        /// </summary>
        private bool SearchForPath(GraphNode node,
                                   GraphNode target,
                                   List<GraphNode> pathContainer)
        {
            var result = false;

            if (ReferenceEquals(node, target))
            {
                return true;
            }

            foreach (var followingNode in node.Following)
            {
                if (SearchForPath(followingNode, target, pathContainer))
                {
                    pathContainer.Add(followingNode);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Pairs each element with every element after it, so each unordered pair appears once:
        /// a,b,c gives (a,b), (a,c), (b,c).
        /// </summary>
        private static IEnumerable<(T, T)> EnumerateAllPosibleDistinctPairs<T>(T[] elements) => elements.SelectMany(entryOne
                                                                                                         => GetOtherElements(elements, entryOne),
                                                                                                         (entryOne, entryTwo)
                                                                                                         => (entryOne, entryTwo));

        /// <summary>
        /// Recursion continues only through coil nodes, so a chain stops at the first non-coil
        /// successor.
        /// </summary>
        internal static IEnumerable<GraphNode> EnumerateFollowingCoils(GraphNode coil)
        {
            foreach (var followingNode in coil.Following)
            {
                if (followingNode.Type == GraphNodeType.CoilVertex)
                {
                    yield return followingNode;

                    foreach (var innerFollowing in EnumerateFollowingCoils(followingNode))
                    {
                        yield return innerFollowing;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the elements after the first occurrence of entryOne. Given a,b,c, b yields c,
        /// and c or an empty array yields nothing. A missing element gives index -1, so the whole
        /// array is returned.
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
    }
}
