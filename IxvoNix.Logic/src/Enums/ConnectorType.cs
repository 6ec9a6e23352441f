/*
 * Each connector shape is a four-bit mask in which bit n is set for each index n in its name. For
 * example, Line_0_2 = 0b0101 sets bits 0 and 2.
 */
namespace IxvoNix.Logic.Enums
{
    public enum ConnectorType
    {
        Line_0_2 = 0b0101,
        Line_1_3 = 0b1010,
        Square_0_1 = 0b0011,
        Square_1_2 = 0b0110,
        Square_2_3 = 0b1100,
        Square_3_0 = 0b1001,
        Threeway_0_1_2 = 0b0111,
        Threeway_1_2_3 = 0b1110,
        Threeway_2_3_0 = 0b1101,
        Threeway_3_0_1 = 0b1011,
        Crossroad_0_1_2_3 = 0b1111
    }
}
