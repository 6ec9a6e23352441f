/*
 * Validates a variable declaration by resolving its value into a ParameterTuple and passing it
 * through two variable rules in order, where the first failure throws. The tuple is built the same
 * way as in the variable branch of operation resolution, but the error messages carry no
 * instruction number.
 */
using System;
using System.Globalization;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Exceptions;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Rules;

namespace IxvoNix.Logic.Instructions.Services
{
    public class VariablesValidator
    {
        /// <summary>
        /// Public and mutable, so callers may replace the rules or the table after construction.
        /// </summary>
        public IVariableRule[] _rules;

        public ISymbolTable _table;

        public VariablesValidator(ISymbolTable table)
        {
            _table = table;

            _rules = new IVariableRule[]
            {
                new IndexOnlyOnBoolVariablesRule(),
                new VariableMemoryStartLocation()
            };
        }

        public void Validate(Variable variable)
        {
            // The tuple is built once and shared by every rule; a missing value or an unknown
            // address throws before any rule runs.
            ParameterTuple tuple = CreateParameterTuple(variable);

            foreach (var rule in _rules)
            {
                rule.Check(variable, tuple);
            }
        }

        private ParameterTuple CreateParameterTuple(Variable variable)
        {
            if (variable.ValueType == SetValueType.Constant)
            {
                if (variable.Value == null)
                {
                    throw new InvalidOperationException($"Nie została przypisana wartośći do zmiennej {variable.Name}.");
                }

                // Constants are parsed with the invariant culture and truncated toward zero, so
                // "7.8" becomes Argument 7 with Index 0.
                return new ParameterTuple
                {
                    Argument = (int)(double.Parse(variable.Value.Value, CultureInfo.InvariantCulture)),
                    Index = 0,
                    Type =  variable.Value.DataType
                };
            }
            else if (variable.ValueType == SetValueType.RelativeAddress)
            {
                // A relative address must exist in the symbol table's memory; its byte and bit
                // become Argument and Index.
                var memory = _table.FindMemory(variable.Value.Value) ??
                             throw new SymbolNotFoundException($"Adres względny {variable.Value.Value} nie został znaleziony w bazie danych.");

                return new ParameterTuple
                {
                    Argument = memory.Byte,
                    Index = memory.Bit,
                    Type = variable.Value.DataType
                };
            }
            else
            {
                throw new FormatException();
            }
        }
    }
}
