/*
 * IEC 103 function codes with explicit, non-contiguous values: 0, 1, 3, 7, 9, 10 and 11.
 */
namespace IxvoNix.Connect.Protocols.IEC103.Enums
{
    public enum FUNCTION_CODE
    {
        Ack = 0,
        Nack = 1,
        TimeSynchronization = 3,
        ResetFcb = 7,
        NackData = 9,
        RequestUserDataClass1 = 10,
        RequestUserDataClass2 = 11
    }
}
