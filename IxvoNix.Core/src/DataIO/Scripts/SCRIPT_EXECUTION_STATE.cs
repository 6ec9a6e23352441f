/*
 * Script states 0 to 4, from no script through running, paused and stopped.
 */
namespace IxvoNix.Core.DataIO.Scripts
{
    public enum SCRIPT_EXECUTION_STATE
    {
        NO_SCRIPT,
        NOT_STARTED,
        RUNNING,
        PAUSED,
        STOPPED
    }
}
