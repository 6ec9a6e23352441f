/*
 * Throws an InvalidOperationException when an edge detection operand is used with anything but
 * CLK, ST or LD; operands of other types are not checked.
 */
using System;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class EdgeDetectionInstructionsRule : IOperationRule
    {
        public void Check(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            // The operand type is tested first, so other operands never reach the operation check.
            if (IsEdgeDetectionParameter(parameter) && IsOperationNotSupportedByEdgeDetectionFunction(operation))
            {
                throw new InvalidOperationException($"Funkcja wykrywania zbocza nie obsługuje operacji {operation}. Instrukcja {order}.");
            }
        }

        private static bool IsEdgeDetectionParameter(ILParam parameter)
        {
            return parameter.OperandType == OperandType.EdgeDetectionFunction;
        }

        private bool IsOperationNotSupportedByEdgeDetectionFunction(string operation)
        {
            // The comparisons are exact and case-sensitive, so "clk" or any other spelling counts
            // as unsupported.
            var notSupportedOperation = !string.Equals(operation, "CLK") && !string.Equals(operation, "ST") && !string.Equals(operation, "LD");

            return notSupportedOperation;
        }
    }
}
