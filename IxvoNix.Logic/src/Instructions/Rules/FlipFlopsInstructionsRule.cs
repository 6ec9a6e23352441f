/*
 * Limits the operations allowed on two flip-flop kinds, which it recognises by the resolved
 * tuple's Type rather than by the operand type. Type 23 accepts S, R1, LD and ST, and type 22
 * accepts S1, R, LD and ST. A tuple of any other Type passes untouched.
 */
using System;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Models.Data;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class FlipFlopsInstructionsRule : IOperationRule
    {
        private const int RS_FLIP_FLOP_ID = 23;
        private const int SR_FLIP_FLOP_ID = 22;

        public void Check(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            if (IsRSFlipFlopAndOperationIsNotSupported(operation, tuple) || IsSRFlipFlopAndOperationIsNotSupported(operation, tuple))
            {
                // Only a type 23 tuple is named RS here; any other tuple that reaches this point
                // failed the type 22 check, so it is named SR.
                var flipFlopType = tuple.Type == RS_FLIP_FLOP_ID ? "RS" : "SR";

                throw new Exception($"Przerzutnik {flipFlopType} nie obsługuje operacji {operation}. Instrukcja {order}.");
            }
        }

        private bool IsRSFlipFlopAndOperationIsNotSupported(string operation, ParameterTuple parameters)
        {
            // Example: Type 23 with R throws, while Type 22 with R passes.
            var isNotSupportedOperation = parameters.Type == RS_FLIP_FLOP_ID && (!string.Equals(operation, "S") && !string.Equals(operation, "R1") && !string.Equals(operation, "LD") && !string.Equals(operation, "ST"));

            return isNotSupportedOperation;
        }

        private bool IsSRFlipFlopAndOperationIsNotSupported(string operation, ParameterTuple parameters)
        {
            var isNotSupportedOperation = parameters.Type == SR_FLIP_FLOP_ID && (!string.Equals(operation, "S1") && !string.Equals(operation, "R") && !string.Equals(operation, "LD") && !string.Equals(operation, "ST"));

            return isNotSupportedOperation;
        }
    }
}
