/*
 * Application status codes, from NORMAL as 0 to BUSY_NOT_RESET as 4.
 */
namespace IxvoNix.Core
{
    public enum APPLICATION_STATUS
    {
        NORMAL = 0,
        BUSY = 1,
        ERROR = 2,
        BUSY_NOT_KEPT = 3,
        BUSY_NOT_RESET = 4
    }
         
}
