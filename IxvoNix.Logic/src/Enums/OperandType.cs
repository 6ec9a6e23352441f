/*
 * Operand kinds by code. They are declared out of numeric order: Constant is 0, and the
 * relative-address variants take the odd values 1, 3, 5 and 7.
 */
namespace IxvoNix.Logic.Enums
{
    public enum OperandType
    {
        Variable = 2,

        Constant = 0,

        RelativeAddress = 1,

        RelativeAddressByte = 3,

        RelativeAddressWord = 5,

        RelativeAddressDWord = 7,

        Counter = 8,

        Timer = 9,

        FlipFlop = 10,

        EdgeDetectionFunction = 11
    }
}
