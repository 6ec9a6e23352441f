/*
 * Pairs a ConstantType tag with a value stored as a double.
 */
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Models
{
    public struct Constant
    {
        public ConstantType Type { get; set; }
        public double Value { get; set; }
    }
}
