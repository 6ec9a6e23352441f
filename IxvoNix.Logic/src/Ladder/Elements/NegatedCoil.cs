/*
 * Coil variant with no members of its own; it differs from Coil only by its type.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public class NegatedCoil : Coil
    {
    }
}
