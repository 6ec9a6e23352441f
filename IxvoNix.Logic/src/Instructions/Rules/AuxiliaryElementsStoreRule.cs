/*
 * Checks that an element operand's index fits the operation. For counters, edge detection
 * functions, flip-flops and timers, ST may only target an input index and every other operation
 * only an output index. Check picks each type's two bounds and hands them to one shared test that
 * throws; operands of other types pass without a check.
 */
using System;
using System.Linq;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class AuxiliaryElementsStoreRule : IOperationRule
    {
        private readonly OperandType[] _auxiliaryElementsParameterTypes;

        public AuxiliaryElementsStoreRule()
        {
            _auxiliaryElementsParameterTypes = new[]
            {
                OperandType.Counter,
                OperandType.EdgeDetectionFunction,
                OperandType.FlipFlop,
                OperandType.Timer
            };
        }

        public void Check(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            // Only the four element types have index ranges; any other operand returns at once.
            if (!_auxiliaryElementsParameterTypes.Contains(parameter.OperandType))
            {
                return;
            }

            switch (parameter.OperandType)
            {
                case OperandType.Counter:
                    CheckIfIndexIsSupportedByInstruction(operation, tuple.Index, 2, 7, order);
                    break;
                case OperandType.EdgeDetectionFunction:
                    CheckIfIndexIsSupportedByInstruction(operation, tuple.Index, 0, 1, order);
                    break;
                case OperandType.FlipFlop:
                    CheckIfIndexIsSupportedByInstruction(operation, tuple.Index, 0, 4, order);
                    break;
                case OperandType.Timer:
                    CheckIfIndexIsSupportedByInstruction(operation, tuple.Index, 1, 3, order);
                    break;
            }
        }

        /// <summary>
        /// Indices 0..maxIndexOutput count as outputs and maxIndexOutput+1..maxIndexInput as
        /// inputs. For a counter (bounds 2 and 7), ST with index 3 passes, ST with index 2 throws,
        /// and LD with index 8 throws.
        /// </summary>
        private static void CheckIfIndexIsSupportedByInstruction(string operation, int index, int maxIndexOutput, int maxIndexInput, int order)
        {
            // The comparison is exact and case-sensitive, so a lowercase "st" is checked as a read
            // of an output.
            if (string.Equals("ST", operation))
            {
                if (index <= maxIndexOutput || index > maxIndexInput)
                {
                    throw new Exception($"Nieprawidłowy indeks wejścia elementu. Instrukcja {order}.");
                }
            }
            else
            {
                if (index < 0 || index > maxIndexOutput)
                {
                    throw new Exception($"Nieprawidłowy indeks wyjścia elementu. Instrukcja {order}.");
                }
            }
        }
    }
}
