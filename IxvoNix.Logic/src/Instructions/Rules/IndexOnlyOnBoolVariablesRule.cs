/*
 * Forbids a bit index on a relative-address variable whose data type is not BOOL. Index 0 counts
 * as no index, so such a variable may still be referenced with index 0.
 */
using System;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class IndexOnlyOnBoolVariablesRule : IVariableRule
    {
        public void Check(Variable variable, ParameterTuple tuple)
        {
            if (variable.ValueType == SetValueType.RelativeAddress  && variable.Value.DataType != (int) ConstantType.BOOL && tuple.Index != 0)
            {
                throw new InvalidOperationException("Zmienna typu " + variable.Type + " nie może odnosić się do pojedycznych bitów");
            }
        }
    }
}
