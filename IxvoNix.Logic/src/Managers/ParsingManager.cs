/*
 * Turns program source text into serializable instructions, with a SymbolTable as the shared
 * lookup. Parse rebuilds the table from the Memory symbols on every call. It then fills the table
 * with global variables, functions and labels before resolving operands, because
 * OperationsResolver looks everything up there. _symbolTable is replaced by each Parse call, and
 * the private helpers assume it is already set.
 */
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Services;
using IxvoNix.Logic.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Managers
{
    public class ParsingManager
    {
        private SymbolTable _symbolTable;
        private readonly Memory[] _symbols;
        private readonly VariableBlockParser _variableBlockParser = new VariableBlockParser();
        private readonly FunctionParser _functionsParser = new FunctionParser();
        private readonly ProgramParser _programParser = new ProgramParser();

        public ParsingManager(Memory[] symbols)
        {
            _symbols = symbols ?? throw new ArgumentNullException(nameof(symbols));
        }

        public IEnumerable<IInstruction> Parse(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                throw new ArgumentException("Brak programu do skompilowania");

            // A fresh table per call keeps symbols from an earlier Parse out of this one.
            _symbolTable = new SymbolTable(_symbols);

            ParseVariableAndInsertToTableIfAnyFound(content);
            ParseFunctionsAndInsertToTableIfAnyFound(content);

            var instructionObjects = ParseProgramAndReturnAllInstructions(content);

            // Labels are inserted before resolution, so the resolver sees them alongside variables
            // and functions.
            InsertLabelsIntoSymbolTable(instructionObjects);

            FillAllSymbolsInInstructionsObjects(instructionObjects);

            // The result is produced lazily: Create runs, and can throw, only as the caller
            // enumerates it.
            return CreateSerializableInstructionObjects(instructionObjects);
        }

        private ILObject[] ParseProgramAndReturnAllInstructions(string content)
        {
            return _programParser.Parse(content).ListObjects().ToArray();
        }

        private void ParseFunctionsAndInsertToTableIfAnyFound(string content)
        {
            if (_functionsParser.TryParse(content, out var functions))
            {
                InsertFunctionsIntoSymbolTable(functions);
            }
        }

        private void InsertFunctionsIntoSymbolTable(ILFunction[] functions)
        {
            foreach (var function in functions)
            {
                _symbolTable.Insert(function);
            }
        }

        private void ParseVariableAndInsertToTableIfAnyFound(string content)
        {
            // Only Global variables are kept; variables of any other kind in the parsed blocks are
            // dropped.
            var variables = _variableBlockParser.Parse(content).SelectMany(b => b.Variables)
                .Where(v => v.VariableType == Enums.VariableType.Global).ToArray();

            InsertVariablesIntoSymbolTable(variables);
        }

        private void InsertVariablesIntoSymbolTable(Variable[] variables)
        {
            var validator = new VariablesValidator(_symbolTable);

            foreach (var variable in variables)
            {
                // Each variable is validated against the table as filled so far, before its own
                // insertion.
                validator.Validate(variable);
                _symbolTable.Insert(variable);
            }
        }

        private IEnumerable<IInstruction> CreateSerializableInstructionObjects(ILObject[] instructions)
        {
            foreach (var item in instructions)
            {
                // An object implementing both interfaces takes this branch, and an object
                // implementing neither produces nothing.
                if (item is Instructions.Interfaces.NewInterfaces.ILObjectInterfaces.ICreatesInstruction instruction)
                {
                    yield return instruction.Create();
                }
                else if (item is ICreatesManyInstructions many)
                {
                    foreach (var nested in many.CreateMany())
                    {
                        yield return nested;
                    }
                }
            }
        }

        private void FillAllSymbolsInInstructionsObjects(ILObject[] instructions)
        {
            var operationsResolver = new OperationsResolver(_symbolTable);

            foreach (var item in instructions.OfType<Instructions.Interfaces.NewInterfaces.ILObjectInterfaces.IRequiresResolver>())
            {
                item.Visit(operationsResolver);
            }
        }

        private void InsertLabelsIntoSymbolTable(ILObject[] instructions)
        {
            // i counts labelled instructions only, so the stored value is the label's ordinal, not
            // the instruction's position. With A unlabelled, B labelled L1 and C labelled L2, L1
            // maps to 0 and L2 to 1.
            int i = 0;
            foreach (var instruction in instructions)
            {
                if (!string.IsNullOrEmpty(instruction.Label))
                {
                    _symbolTable.Insert(instruction.Label, i++);
                }
            }
        }
    }
}
