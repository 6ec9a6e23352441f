/*
 * Lets an object be handed a symbol table through a single Visit call.
 */
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces
{
    public interface IRequiresSymbolTable
    {
        void Visit(ISymbolTable table);
    }
}
