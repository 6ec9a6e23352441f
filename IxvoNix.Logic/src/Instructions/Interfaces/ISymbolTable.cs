/*
 * Symbol lookup by name for functions, operations, variables, memory cells and labels. The table
 * can be deep-cloned. ILJump resolves its operation and its label target through this table.
 */
using IxvoNix.Logic.Models;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Interfaces
{
    public interface ISymbolTable: IDeepCloneable<ISymbolTable>
    {
        /// <summary>
        /// When numberOfParameters is given, it can narrow the lookup among functions that share a
        /// name.
        /// </summary>
        ILFunction FindFunction( string name, int? numberOfParameters = null );
        Operation FindOperation( string name );
        Variable FindVariable( string name );
        Memory FindMemory( string value );
        Label FindLabel( string label );
    }
}
