/*
 * Graph vertex kinds. Each has a one-letter Description, except Invalid, which has none.
 */
using System.ComponentModel;

namespace IxvoNix.Logic.Ladder.Resolving.Graph
{
    public enum GraphNodeType
    {
        Invalid,
        [Description( "s" )] SourceVertex,
        [Description( "b" )] ContactVertex,
        [Description( "t" )] CoilVertex,
        [Description( "f" )] FunctionVertex,
        [Description( "x" )] ConnectionVertex
    }
}
