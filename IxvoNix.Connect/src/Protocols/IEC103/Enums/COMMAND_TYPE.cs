/*
 * IEC 103 command kinds. With no explicit values, they run from 0 to 8 in declaration order.
 */
namespace IxvoNix.Connect.Protocols.IEC103.Enums
{
    public enum COMMAND_TYPE
    {
        RESET,
        TIME_SYNC,
        EVENT_1_EVEN,
        EVENT_1_ODD,
        EVENT_2_EVEN,
        EVENT_2_ODD,
        LOGO,
        GI_START,
        GI_STOP
    }
}
