/*
 * Declares a public Function class with no members or behavior.
 */
using IxvoNix.Logic.Instructions.Models.InstructionList;

namespace IxvoNix.Logic.Instructions.Models.Symbols
{
    public class Function
    {
        
    }
}
