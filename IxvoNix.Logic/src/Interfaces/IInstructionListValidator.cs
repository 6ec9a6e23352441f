/*
 * Validates a whole instruction-list program.
 */
using IxvoNix.Logic.Instructions.Base;

namespace IxvoNix.Logic.Interfaces
{
    public interface IInstructionListValidator
    {
        bool Check(ILObject[] instructions);
    }
}
