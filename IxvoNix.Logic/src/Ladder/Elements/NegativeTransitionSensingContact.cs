/*
 * Contact subtype that adds no members; it is told apart from other contacts only by its type.
 */
namespace IxvoNix.Logic.Ladder.Elements
{
    public class NegativeTransitionSensingContact : Contact
    {
    }
}
