/*
 * Tree entry kinds, each with a one-letter Description. Function uses "F" and
 * FunctionReductionVertex uses "f", so these two differ only by letter case.
 */
using System.ComponentModel;

namespace IxvoNix.Logic.Ladder.Resolving.Tree
{
    public enum EntryType
    {
        [Description( "a" )] Connector,
        [Description( "s" )] Source,
        [Description( "b" )] Contact,
        [Description( "y" )] Coil,
        [Description( "F" )] Function,
        [Description( "v" )] LogicReductionVertex,
        [Description( "f" )] FunctionReductionVertex
    }
}
