/*
 * Contact variant with no members; Counter uses it for its CV, QU and QD output pins.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public class NormallyOpenContact : Contact
    {

    }
}
