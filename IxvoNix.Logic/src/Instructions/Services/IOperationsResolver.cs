/*
 * Exposes a symbol table and turns an operation, parameter and order into a ParameterTuple.
 */
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Parsers;

namespace IxvoNix.Logic.Instructions.Services
{
    public interface IOperationsResolver
    {
        Interfaces.ISymbolTable Table { get; }
        ParameterTuple Resolve(string opearation, ILParam parameter, int order);
    }
}
