/*
 * A block of variable declarations. The constructor copies the given sequence into a new array.
 */
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Models.InstructionList
{
    public class ILVariableBlock : ILObject
    {
        public Variable[] Variables { get; }
        public ILVariableBlock(IEnumerable<Variable> variables) => Variables = variables.ToArray();

        public override ILObject DeepClone( )
        {
            // Builds a new block from the same Variable objects, held in a fresh array.
            return new ILVariableBlock(Variables);
        }
    }
}
