/*
 * Turns an instruction's operand into a ParameterTuple of argument, index and type, then runs that
 * tuple through a fixed list of operation rules, which throw on the first violation. Variables and
 * plain addresses are looked up in the shared symbol table, constants are parsed as numbers, and
 * counter, timer, edge detection and flip-flop operands go to their own parsers. Resolve builds
 * the tuple before checking because several rules read its Index or Type.
 */
using System;
using System.Globalization;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Exceptions;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Rules;
using IxvoNix.Logic.Instructions.Tools;
using IxvoNix.Logic.Models;

namespace IxvoNix.Logic.Instructions.Services
{
    public class OperationsResolver : IOperationsResolver
    {
        /// <summary>
        /// The rules run in array order, and the first one to throw stops the rest, so this order
        /// decides which error a caller sees.
        /// </summary>
        private readonly IOperationRule[] _operationRules;

        public ISymbolTable Table { get; }

        /// <summary>
        /// One parser for each element kind, created with the resolver and reused on every call.
        /// </summary>
        private readonly CounterParametersParser _counterParametersParser = new CounterParametersParser();

        private readonly TimerParametersParser _timerParametersParser = new TimerParametersParser();

        private readonly EdgeDetectionParser _edgeDetectionParameterParser = new EdgeDetectionParser();

        private readonly FlipFlopParser _flipFlopParameterParser = new FlipFlopParser();

        public OperationsResolver(ISymbolTable table)
        {
            Table = table;

            _operationRules = new IOperationRule[]
            {
                new FlipFlopsInstructionsRule(),
                new AuxiliaryElementsStoreRule(),
                new InputsRangeOnStoreInstructionRule(),
                new AuxiliaryElementNumberRule(),
                new TimerInstructionsRule(),
                new CounterInstructionsRule(),
                new EdgeDetectionInstructionsRule()
            };
        }

        public ParameterTuple Resolve(string operation, ILParam parameter, int order)
        {
            // Lookup and parse errors surface here, before any rule runs.
            var tuple = CreateParametersTuple(parameter, order);

            CheckAllRules(operation, parameter, tuple, order);

            return tuple;
        }

        private void CheckAllRules(string operation, ILParam parameter, ParameterTuple tuple, int order)
        {
            foreach (var problemRule in _operationRules)
            {
                problemRule.Check(operation, parameter, tuple, order);
            }
        }

        private ParameterTuple CreateParametersTuple(ILParam parameter, int order)
        {
            // A named variable resolves according to how it was set: either as a constant value or
            // as a relative address that is looked up again in memory.
            if (parameter.OperandType == OperandType.Variable)
            {
                var variable = Table.FindVariable(parameter.Value) ??
                               throw new SymbolNotFoundException($"Format danych niewłaściwy lub nie znaleziono zmiennej ('{parameter.Value}'). Numer instrukcji {order}.");
                if (variable.ValueType == SetValueType.Constant)
                {
                    if (variable.Value == null)
                    {
                        throw new InvalidOperationException($"Nie została przypisana wartośći do zmiennej {variable.Name}. Numer instrukcji {order}.");
                    }

                    // The stored text is parsed with the invariant culture and truncated toward
                    // zero, so "2.9" gives 2 and "-1.5" gives -1; a constant never carries a bit
                    // index.
                    return new ParameterTuple
                    {
                        Argument = (int)(double.Parse(variable.Value.Value, CultureInfo.InvariantCulture)),
                        Index = 0,
                        Type = variable.Value.DataType,
                    };
                }
                else if (variable.ValueType == SetValueType.RelativeAddress)
                {
                    var memory = Table.FindMemory(variable.Value.Value) ??
                                 throw new SymbolNotFoundException($"Adres względny {variable.Value.Value} nie został znaleziony w bazie danych. Numer instrukcji {order}.");
                    // A relative address yields its byte as Argument and its bit as Index, while
                    // the type comes from the variable, not from memory.
                    return new ParameterTuple
                    {
                        Argument = memory.Byte,
                        Index = memory.Bit,
                        Type = variable.Value.DataType,
                    };
                }
                else
                {
                    // A variable set in any other way is rejected.
                    throw new FormatException();
                }
            }
            else if (parameter.OperandType == OperandType.Constant)
            {
                // An inline constant is parsed and truncated the same way as a constant variable,
                // with its type taken from the operand.
                return new ParameterTuple
                {
                    Argument = (int)(double.Parse(parameter.Value, CultureInfo.InvariantCulture)),
                    Index = 0,
                    Type = parameter.DataType
                };
            }
            else if (parameter.OperandType == OperandType.Counter)
            {
                return _counterParametersParser.Parse(parameter.Value);
            }
            else if (parameter.OperandType == OperandType.Timer)
            {
                return _timerParametersParser.Parse(parameter.Value);
            }
            else if (parameter.OperandType == OperandType.EdgeDetectionFunction)
            {
                return _edgeDetectionParameterParser.Parse(parameter.Value);
            }
            else if (parameter.OperandType == OperandType.FlipFlop)
            {
                return _flipFlopParameterParser.Parse(parameter.Value);
            }

            // Every other operand type is treated as a direct memory address, and the operand
            // type's numeric value becomes the tuple's Type.
            var memoryObj = Table.FindMemory(parameter.Value) ?? throw new SymbolNotFoundException($"Adres względny {parameter.Value} nie został znaleziony w bazie danych");

            return new ParameterTuple
            {
                Argument = memoryObj.Byte,
                Index = memoryObj.Bit,
                Type = (int)parameter.OperandType
            };
        }
    }
}
