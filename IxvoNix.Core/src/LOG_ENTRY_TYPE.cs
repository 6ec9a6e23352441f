/*
 * Log entry kinds: INFO is 0, ERROR is 1 and DATA is 2.
 */
namespace IxvoNix.Core
{
    public enum LOG_ENTRY_TYPE
             {
                 INFO,
                 ERROR,
                 DATA
             }
}
