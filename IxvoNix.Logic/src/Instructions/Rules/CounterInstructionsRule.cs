/*
 * Throws an InvalidOperationException when a counter operand is used with any operation other than
 * CU, CD, S, R, PV, LD or ST; operands of other types always pass.
 */
using System;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class CounterInstructionsRule : IOperationRule
    {
        public void Check(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            // The operand type is tested first, so the operation check runs only for counters.
            if (IsCounterParameter(parameter) && IsOperationNotSupportedByCounter(operation))
            {
                throw new InvalidOperationException($"Licznik nie obsługuje operacji {operation}. Instrukcja {order}.");
            }
        }

        private static bool IsCounterParameter(ILParam parameter)
        {
            return parameter.OperandType == OperandType.Counter;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "cu" counts as unsupported; a null operation
        /// equals none of the names and is rejected too.
        /// </summary>
        private bool IsOperationNotSupportedByCounter(string operation)
        {
            var notSupportedOperation = !string.Equals(operation, "CU")
                                        && !string.Equals(operation, "CD")
                                        && !string.Equals(operation, "S")
                                        && !string.Equals(operation, "R")
                                        && !string.Equals(operation, "PV")
                                        && !string.Equals(operation, "LD")
                                        && !string.Equals(operation, "ST");

            return notSupportedOperation;
        }
    }
}
