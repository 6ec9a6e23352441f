
/*
 * Declares an empty type with only a parameterless constructor and no state.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    public class SegmentDisplay
    {
        public SegmentDisplay()
        {
        }
    }
}
