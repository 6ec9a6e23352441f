/*
 * Objects that produce a sequence of IInstructions.
 */
using IxvoNix.Logic.Instructions.Interfaces;
using System.Collections.Generic;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public interface ICreatesManyInstructions
    {
        IEnumerable<IInstruction> CreateMany( );
    }
}
