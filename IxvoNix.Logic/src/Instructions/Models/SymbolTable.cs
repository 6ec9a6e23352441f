/*
 * Resolves names met while compiling a program. Built-in operators come from a fixed table and
 * memory addresses from the array passed to the constructor. Labels, variables and functions come
 * from lists filled through the Insert overloads. Every Find method looks up an ordinal,
 * case-sensitive match, returns the first one and throws SymbolNotFoundException otherwise, so a
 * symbol must be inserted before it is looked up. DeepClone replays those inserts into a new table
 * over the same memory array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IxvoNix.Logic.Instructions.Models.Comparers;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Exceptions;
using IxvoNix.Logic.Models;

namespace IxvoNix.Logic.Instructions.Models
{
    public class SymbolTable : Interfaces.ISymbolTable
    {
        #region Constants

        private const string RELATIVE_ADDRESS_STRING_PATTERN = @"^\%(?<Sector>(?:I|IB|IW|ID|Q|QB|QW|QD|M|MB|MW|MD))(?<Byte>\d+)(?:\.(?<Bit>\d*))?$";

        #endregion

        private readonly List<Label> _labelsInProgram;
        private readonly List<Variable> _variablesDeclaredInProgram;
        private readonly List<ILFunction> _functionsDeclaredInProgram;
        /// <summary>
        /// Holds the caller's array by reference; DeepClone passes this same array to the clone.
        /// </summary>
        private readonly Memory[] _memoryCellsSymbols;
        /// <summary>
        /// Several mnemonics share one code and differ only in their flags: LD and LDN are both
        /// 0x01 with LDN setting FirstFlag, and JMPCN sets both flags. ConstOverride is false on
        /// the jump, return and closing-parenthesis entries and null on all others. Every symbol
        /// appears once, and &amp; is a separate entry with the same code as AND.
        /// </summary>
        private readonly Symbols.Operation[] _embeddedFunctions = new Symbols.Operation[]
        {
            // Symbol, code, FirstFlag, SecondFlag and OverrideFlag
            new Symbols.Operation("NOP", 0x00),
            new Symbols.Operation("NOT", 0x00, true),
            new Symbols.Operation("LD", 0x01),
            new Symbols.Operation("LDN", 0x01, true),
            new Symbols.Operation("ST", 0x02),
            new Symbols.Operation("STN", 0x02, true),
            new Symbols.Operation("AND", 0x03),
            new Symbols.Operation("&", 0x03),
            new Symbols.Operation("ANDN", 0x03, true),
            new Symbols.Operation("&N", 0x03, true),
            new Symbols.Operation("OR", 0x04),
            new Symbols.Operation("ORN", 0x04, true),
            new Symbols.Operation("XOR", 0x05),
            new Symbols.Operation("XORN", 0x05, true),
            new Symbols.Operation("ADD", 0x06),
            new Symbols.Operation("SUB", 0x07),
            new Symbols.Operation("MUL", 0x08),
            new Symbols.Operation("DIV", 0x09),
            new Symbols.Operation("MOD", 0x0A),
            new Symbols.Operation("GT", 0x0B),
            new Symbols.Operation("GE", 0x0C),
            new Symbols.Operation("EQ", 0x0D),
            new Symbols.Operation("NE", 0x0E),
            new Symbols.Operation("LE", 0x0F),
            new Symbols.Operation("LT", 0x10),
            new Symbols.Operation("JMP", 0x12, constOverride: false),
            new Symbols.Operation("JMPC", 0x12, false, true, constOverride: false),
            new Symbols.Operation("JMPCN", 0x12, true, true, constOverride: false),
            new Symbols.Operation("CAL", 0x13),
            new Symbols.Operation("CALC", 0x13, false, true),
            new Symbols.Operation("CALCN", 0x13, true, true),
            new Symbols.Operation("RET", 0x14, constOverride: false),
            new Symbols.Operation("RETC", 0x14, false, true, constOverride: false),
            new Symbols.Operation("RETCN", 0x14, true, true, constOverride: false),
            new Symbols.Operation(")", 0x15, constOverride: false),
            new Symbols.Operation("S", 0x16),
            new Symbols.Operation("R", 0x17),
            new Symbols.Operation("S1", 0x18),
            new Symbols.Operation("R1", 0x19),
            new Symbols.Operation("CLK", 0x1A),
            new Symbols.Operation("CU", 0x1B),
            new Symbols.Operation("CD", 0x1C),
            new Symbols.Operation("PV", 0x1D),
            new Symbols.Operation("IN", 0x1E),
            new Symbols.Operation("PT", 0x1F),
            new Symbols.Operation("SET", 0x20),
            new Symbols.Operation("RST", 0x21),
        };

        private readonly Regex _relativeStringRegex = new Regex(RELATIVE_ADDRESS_STRING_PATTERN, RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// The three lists start empty; the capacity of 128 only presizes them and is no limit.
        /// </summary>
        public SymbolTable(Memory[] memoryCellsSymbols)
        {
            this._memoryCellsSymbols = memoryCellsSymbols;
            this._labelsInProgram = new List<Label>(128);
            this._variablesDeclaredInProgram = new List<Variable>(128);
            this._functionsDeclaredInProgram = new List<ILFunction>(128);
        }

        /// <summary>
        /// Insert stores at most one function per name. A count that differs from the stored
        /// function's parameter count therefore throws SymbolNotFoundException even though the name
        /// exists. Without a count, the function's arity is ignored.
        /// </summary>
        public ILFunction FindFunction(string name, int? numberOfParameters = null)
        {
            if (numberOfParameters.HasValue)
            {
                return _functionsDeclaredInProgram.FirstOrDefault(f => string.Equals(name, f.Name) && f.Variables.Length == numberOfParameters.Value) ?? throw new SymbolNotFoundException($"Funkcja '{name}' nie została znaleziona.");
            }
            else
            {
                return _functionsDeclaredInProgram.FirstOrDefault(f => string.Equals(name, f.Name)) ?? throw new SymbolNotFoundException($"Funkcja '{name}' nie została znaleziona.");
            }
        }

        public Memory FindMemory(string value)
        {
            // Match value
            Match match = _relativeStringRegex.Match(value);

            // Text that fails the pattern skips the search and reaches the throw at the end, as
            // does a well-formed address that matches no cell.
            if (match.Success)
            {
                var sector = match.Groups["Sector"].Value;
                int @byte = int.Parse(match.Groups["Byte"].Value);
                // The bit defaults to 0 when there is no dot. A trailing dot with no digits makes
                // the Bit group succeed with an empty value, so int.Parse throws FormatException.
                // A byte number too large for int throws OverflowException.
                int bit = int.Parse(match.Groups["Bit"].Success ? match.Groups["Bit"].Value : "0");

                // Builds one normalized spelling so that different inputs compare alike: %MW10
                // becomes %MW10.0, and %I007.3 becomes %I7.3 because int.Parse drops leading
                // zeros.
                var relativeAddress = $"%{sector}{@byte}.{bit}";

                // A linear scan that returns the first cell the comparer accepts, so the array
                // order decides between candidates.
                foreach (Memory symbol in this._memoryCellsSymbols)
                {
                    if (RelativeAddressComparer.Default.IsMatch(relativeAddress, symbol))
                    {
                        return symbol;
                    }
                }
            }

            throw new SymbolNotFoundException($"Adres '{value}' nie został znaleziony.");
        }

        public Symbols.Label FindLabel(string label)
        {
            return _labelsInProgram.FirstOrDefault(x => string.Equals(x.Name, label)) ?? throw new SymbolNotFoundException($"Etykieta '{label}' nie została znaleziona.");
        }

        public Symbols.Operation FindOperation(string @operator)
        {
            return this._embeddedFunctions.FirstOrDefault(x => string.Equals(@operator, x.Operator)) ?? throw new SymbolNotFoundException($"Operacja '{@operator}' nie została znaleziona wśród funkcji wbudowanych.");
        }

        public Variable FindVariable(string name)
        {
            return _variablesDeclaredInProgram.FirstOrDefault(x => string.Equals(name, x.Name)) ?? throw new SymbolNotFoundException($"Zmienna '{name}' nie została znaleziona.");
        }

        public bool Insert(string label, int orderNumber)
        {
            Label symbol = new Label(label, orderNumber);
            // A label the comparer already finds returns false without adding anything. Any other
            // label with this name throws ArgumentException, so each name is stored at most once.
            if (_labelsInProgram.Contains(symbol, LabelsComparer.Default)) return false;
            if (_labelsInProgram.Any(l => string.Equals(l.Name, label))) throw new ArgumentException($"Etykieta {label} została już zadeklarowana.");
            _labelsInProgram.Add(symbol);
            return true;
        }

        public bool Insert(ILFunction function)
        {
            // Repeating the same name and parameter count returns false. The same name with a
            // different count throws, which is why only one function per name is kept.
            if (_functionsDeclaredInProgram.Contains(function, FunctionsComparer.Default)) return false;
            if (this._functionsDeclaredInProgram.Any(l => string.Equals(l.Name, function.Name))) throw new ArgumentException($"Funkcja {function.Name} została już zadeklarowana.");
            this._functionsDeclaredInProgram.Add(function);
            return true;
        }

        public bool Insert(Variable variable)
        {
            // A variable whose name is already present returns false and leaves the stored one in
            // place, because VariablesNamesComparer looks only at names.
            if (this._variablesDeclaredInProgram.Contains(variable, VariablesNamesComparer.Default)) return false;
            if (this._functionsDeclaredInProgram.Any(l => string.Equals(l.Name, variable.Name))) throw new ArgumentException($"Zmienna {variable.Name} została już zadeklarowana.");
            this._variablesDeclaredInProgram.Add(variable);
            return true;
        }

        /// <summary>
        /// Functions and variables are inserted into the clone as the same object references. Each
        /// label is rebuilt as a new Label from its name and pointer.
        /// </summary>
        public Interfaces.ISymbolTable DeepClone()
        {
            var clone = new SymbolTable(_memoryCellsSymbols);
            foreach (ILFunction function in this._functionsDeclaredInProgram)
            {
                clone.Insert(function);
            }

            foreach (Variable variable in this._variablesDeclaredInProgram)
            {
                clone.Insert(variable);
            }

            foreach (Label label in this._labelsInProgram)
            {
                clone.Insert(label.Name, label.Pointer);
            }

            return clone;
        }
    }
}
