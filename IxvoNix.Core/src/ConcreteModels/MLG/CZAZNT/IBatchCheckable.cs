/*
 * Sets a checked state; index is 0 when the caller omits it.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT
{
    public interface IBatchCheckable
    {
        void ToggleCheck(bool state, int index = 0);
    }
}
