/*
 * Log kinds: APPLICATION is 0 and COMMUNICATION is 1.
 */
namespace IxvoNix.Core
{
    public enum LOG_TYPE
             {
                 APPLICATION,
                 COMMUNICATION
             }
}
