/*
 * Placeholder element whose Header and Signal are both set to a single dash.
 */
using IxvoNix.Logic.Ladder.Base;

namespace IxvoNix.Logic.Ladder.Elements
{
    public class Filler : LadderElement
    {
        public Filler()
            : base()
        {
            Header = "-";
            Signal = "-";
        }
    }
}
