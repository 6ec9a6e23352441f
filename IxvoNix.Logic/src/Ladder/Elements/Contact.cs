/*
 * Marker base for contact elements; it adds no members to LadderElement, and contact variants
 * derive from it.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public class Contact : LadderElement
    {
    }
}
