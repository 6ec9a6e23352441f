/*
 * Rejects an auxiliary element number that is outside its range, judged by the parameter's operand
 * type. Counters allow 0 to 31, timers 0 to 59, and flip-flops and edge-detection functions 0 to
 * 127. Other operand types are not checked.
 */
using System;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;

namespace IxvoNix.Logic.Instructions.Rules
{
    public class AuxiliaryElementNumberRule : IOperationRule
    {
        private const int TIMER_MAX_NUMBER = 59;
        private const int COUNTER_MAX_NUMBER = 31;
        private const int FLIP_FLOP_MAX_NUMBER = 127;
        private const int EDGE_TRIGGER_MAX_NUMBER = 127;

        public void Check(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            switch (parameter.OperandType)
            {
                case OperandType.Counter:
                    ThrowIfOutOfRange(tuple.Argument, COUNTER_MAX_NUMBER, "Licznik o numerze {0} nie istnieje.");
                    break;
                case OperandType.Timer:
                    ThrowIfOutOfRange(tuple.Argument, TIMER_MAX_NUMBER, "Timer o numerze {0} nie istnieje.");
                    break;
                case OperandType.FlipFlop:
                    ThrowIfOutOfRange(tuple.Argument, FLIP_FLOP_MAX_NUMBER, "Przerzutnik o numerze {0} nie istnieje.");
                    break;
                case OperandType.EdgeDetectionFunction:
                    ThrowIfOutOfRange(tuple.Argument, EDGE_TRIGGER_MAX_NUMBER, "Funkcja o numerze {0} nie istnieje.");
                    break;
            }
        }

        /// <summary>
        /// Both bounds are inclusive. For a counter, Argument 31 passes, while 32 throws
        /// InvalidOperationException with the message "Licznik o numerze 32 nie istnieje.";
        /// negative numbers fail the lower bound.
        /// </summary>
        private void ThrowIfOutOfRange(int number, int inclusiveMaxNumber, string messageFormat)
        {
            if (number < 0 || number > inclusiveMaxNumber)
            {
                throw new InvalidOperationException(string.Format(messageFormat, number));
            }
        }
    }
}
