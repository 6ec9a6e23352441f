/*
 * Command codes where NONE is 0 and the two CLR_ commands use 10 and 11.
 */
namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums
{
    public enum CZAZNT_COMMAND : int
    {
        NONE = 0,

        CLR_WWZ = 10,
        CLR_BLZ = 11
    }
}
