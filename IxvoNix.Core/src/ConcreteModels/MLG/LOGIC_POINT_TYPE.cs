/*
 * Logic point kinds numbered 1 to 5, with no member for 0.
 */
namespace IxvoNix.Core.ConcreteModels.MLG
{
    public enum LOGIC_POINT_TYPE
    {
        INPUT = 1,
        OUTPUT = 2,
        INPUT_IO_BINDING = 3,
        OUTPUT_IO_BINDING = 4,
        ZSZ_FIELD = 5       
    }
}
