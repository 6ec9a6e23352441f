/*
 * Requires an even byte address for variables whose data type has a numeric value above WORD's.
 * Argument 4 passes, while Argument 3 gives remainder 1 and throws InvalidOperationException.
 */
using System;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class VariableMemoryStartLocation : IVariableRule
    {
        public void Check(Variable variable, ParameterTuple tuple)
        {
            if (variable.Value.DataType > (int) ConstantType.WORD && tuple.Argument % 2 > 0)
            {
                throw new InvalidOperationException("Adres bajtowy zmiennej typu " + variable.Type + " musi być parzysty.");
            }
        }
    }
}
