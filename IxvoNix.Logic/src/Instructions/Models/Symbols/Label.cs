/*
 * Binds a label name, fixed at construction, to a settable Pointer that starts at the given order
 * number.
 */
using IxvoNix.Logic.Instructions.Models.InstructionList;

namespace IxvoNix.Logic.Instructions.Models.Symbols
{
    public class Label
    {
        public string Name { get; }

        public int Pointer { get; set; }

        public Label(string label, int orderNumber)
        {
            Name = label;
            Pointer = orderNumber;
        }
    }
}
