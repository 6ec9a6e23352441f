/*
 * Turns a ladder program grid into trees in two steps: LadderGraphConstructor builds a node graph,
 * then LadderTreeConstructor converts that graph into an array of LadderTree. Both constructors
 * are created once per Resolver and reused on every call.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Resolving.Tree;

namespace IxvoNix.Logic.Ladder.Resolving
{
    public class Resolver
    {
        private readonly LadderGraphConstructor _graphConstructor;
        private readonly LadderTreeConstructor  _treeConstructor;

        public Resolver()
        {
            _graphConstructor = new LadderGraphConstructor();
            _treeConstructor  = new LadderTreeConstructor();
        }

        public LadderTree[] Resolve(LadderElement[,] program)
        {
            var graph = _graphConstructor.Construct(program);
            return _treeConstructor.Construct(graph);
        }
    }
}
