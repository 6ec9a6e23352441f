/*
 * Adds nothing to ILBlock; only its type sets it apart.
 */
using IxvoNix.Logic.Instructions.Parsers;

namespace IxvoNix.Logic.Instructions.Models.InstructionList
{
    public class ILProgram : ILBlock
    {
    }

}
