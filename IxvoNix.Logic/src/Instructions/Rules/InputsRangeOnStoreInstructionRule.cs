/*
 * Stops ST from writing to a relative address in the input area. The bit position is Argument × 8
 * + Index, and anything below 500 counts as input space. For example, Argument 62 with Index 3
 * (499) throws, while Index 4 (500) passes.
 */
using System;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class InputsRangeOnStoreInstructionRule : IOperationRule
    {
        private const int OUTPUT_MEMORY_RANGE_START_INDEX = 500;

        public void Check(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            if (string.Equals("ST", operation) && parameter.OperandType == OperandType.RelativeAddress && (tuple.Argument * 8 + tuple.Index) < OUTPUT_MEMORY_RANGE_START_INDEX)
            {
                throw new Exception("Operacja ST nie obsługuje pamięci z przestrzeni wejść."); 
            }
        }
    }
}
