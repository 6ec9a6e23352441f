/*
 * Declares name-based lookups for functions, operations, variables, memory and labels, and
 * requires every table to produce a deep clone of itself.
 */
using IxvoNix.Logic.Models;
using System;
using IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces
{
    public interface ISymbolTable : IDeepCloneable<ISymbolTable>
    {
        /// <summary>
        /// The parameter count is optional and defaults to null when callers leave it out.
        /// </summary>
        ILFunction FindFunction(string name, int? numberOfParameters = null);

        Operation FindOperation(string name);

        Variable FindVariable(string name);

        Memory FindMemory(string value);

        Label FindLabel(string label);
    }
}
