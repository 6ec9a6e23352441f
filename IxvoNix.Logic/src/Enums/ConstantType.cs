/*
 * Constant data types by code. BYTE, WORD and DWORD share their values with SINT, INT and DINT.
 */
namespace IxvoNix.Logic.Enums
{
    public enum ConstantType
    {
        NONE = 0,
        BOOL = 1,
        SINT = 2,
        INT = 3,
        DINT = 4,
        USINT = 6,
        UINT = 7,
        UDINT = 8,
        TIME = 12,
        BYTE = SINT,
        WORD = INT,
        DWORD = DINT
    }
}
