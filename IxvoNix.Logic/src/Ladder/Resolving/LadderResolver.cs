/*
 * Declares an empty public class with no fields, members or behaviour.
 */
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Resolving.Graph;

namespace IxvoNix.Logic.Ladder.Resolving
{
    public class LadderResolver
    {
    }
}
