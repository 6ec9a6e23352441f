/*
 * Allows a timer operand only with the operations IN, PT, LD and ST, compared case-sensitively.
 * Any other operation, such as AND, throws InvalidOperationException naming the operation and the
 * instruction order. Parameters of other operand types pass without checks.
 */
using System;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Parsers;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class TimerInstructionsRule : IOperationRule
    {
        public void Check(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            if (IsTimerParameter(parameter) && IsOperationNotSupportedByTimer(operation))
            {
                throw new InvalidOperationException(string.Format("Timer nie obsługuje operacji {0}. Instrukcja {1}.", operation, order));
            }
        }

        private static bool IsTimerParameter(ILParam parameter) => parameter.OperandType == OperandType.Timer;

        private bool IsOperationNotSupportedByTimer(string operation)
        {
            return !string.Equals(operation, "IN") && !string.Equals(operation, "PT") && !string.Equals(operation, "LD") && !string.Equals(operation, "ST");
        }
    }
}
