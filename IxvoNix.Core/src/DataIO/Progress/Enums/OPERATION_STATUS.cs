/*
 * Operation states in order: none, in progress, faulted and successful, with NONE as 0.
 */
namespace IxvoNix.Core.DataIO.Progress.Enums
{
    public enum OPERATION_STATUS
    {
        NONE,
        IN_PROGRESS,
        FAULTED,
        SUCCESSFULL
    }
}
