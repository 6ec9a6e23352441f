/*
 * Marker base for coil elements; it adds no members to LadderElement, and coil variants derive
 * from it.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public class Coil : LadderElement
    {
    }
}
