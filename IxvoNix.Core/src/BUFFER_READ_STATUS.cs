/*
 * States of a buffer read, from DISABLED as 0 to ERROR as 3.
 */
namespace IxvoNix.Core
{
    public enum BUFFER_READ_STATUS
    {
        DISABLED,
        OPERATIONAL,
        OFFLINE,
        ERROR
    }
}
