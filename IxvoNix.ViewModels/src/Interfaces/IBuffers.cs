/*
 * Declares DisableAll, a single call with no arguments and no result.
 */
namespace IxvoNix.ViewModels.Interfaces
{
    public interface IManagesBuffers
    {
        void DisableAll();
    }
}
