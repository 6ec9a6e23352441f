/*
 * Stands for a call to an ILFunction found in the symbol table, and expands it in place. Visit
 * must run first. It finds the function by name and parameter count, deep-copies its instructions,
 * variables and labels, binds the call's arguments in a cloned table, and resolves the copied
 * instructions against that table. CreateMany then emits instructions from the resolved copies and
 * throws if Visit never ran.
 */
using IxvoNix.Logic.Exceptions;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces;
using IxvoNix.Logic.Instructions.Models;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Services;
using ISymbolTable = IxvoNix.Logic.Instructions.Interfaces.ISymbolTable;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ILFunctionCall : ILObject, IRequiresResolver, ICreatesManyInstructions
    {
        #region Public Properties



        public string FunctionName { get; }

        public ILParam[] Parameters { get; }

        public Label[] Labels { get; private set; }

        #endregion

        #region Private variables

        /// <summary>
        /// This field is set only by Visit. While it is null, CreateMany refuses to run.
        /// </summary>
        private ILFunction _targetFunction;

        private ILObject[] _instructions;

        private Variable[] _variables;

        #endregion

        #region Constructors

        public ILFunctionCall(string function, ILParam[] operands)
        {
            FunctionName = function;
            Parameters = operands;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every call site works on its own copies, so the same function body can be resolved
        /// separately for different arguments.
        /// </summary>
        public void Visit(IOperationsResolver resolver)
        {
            var matchFunction =
                resolver.Table.FindFunction(FunctionName, Parameters.Length) ?? throw new SymbolNotFoundException(
                    $"Funkcja {FunctionName} z {Parameters.Length} parametrami nie została znaleziona wśród funkcji wbudowanych. Numer instrukcji {Order}.");
            // The count of all the function's declared variables must equal the argument count,
            // not just the count of its inputs.
            if (matchFunction.Variables.Length != Parameters.Length)
            {
                throw new InvalidOperationException($"Nieprawidłowa liczba argumentów przy wywołaniu funkcji {Parameters.Length}. Numer instrukcji {Order}.");
            }
            _targetFunction = matchFunction;
            _instructions = CreateNewCopiesOfInstuctionsFromFunction(matchFunction).ToArray();
            _variables = CreateNewCopiesOfVariablesFromFunction(matchFunction).ToArray();
            Labels = CreateNewCopiesOfLabelsFromFunction(matchFunction).ToArray();

            // Parameters and labels are inserted into a clone so that the caller's table stays
            // unchanged.
            var tableCopy = resolver.Table.DeepClone() as SymbolTable;

            // This enumeration runs the lazy binding, which writes argument values into the fresh
            // _variables copies as it goes.
            foreach (var param in MatchParametersWithValuesFromTable(_variables, Parameters, tableCopy))
            {
                tableCopy.Insert(param);
            }

            foreach (var label in Labels)
            {
                tableCopy.Insert(label.Name, label.Pointer);
            }

            var resolverCopy = new OperationsResolver(tableCopy);

            // Only copies that need resolving are visited, and they see the table with parameters
            // and labels added.
            foreach (var resolverObject in _instructions.OfType<IRequiresResolver>())
            {
                resolverObject.Visit(resolverCopy);
            }
        }

        private IEnumerable<Label> CreateNewCopiesOfLabelsFromFunction(ILFunction foundFunction)
        {
            foreach (var labelFromFunction in foundFunction.Labels)
            {
                yield return new Label(labelFromFunction.Name, labelFromFunction.Pointer);
            }
        }

        /// <summary>
        /// Binding is positional. The Value of argument i is a variable name looked up in the
        /// table, and that variable's value is deep-cloned into variable i. For example, for F(x,
        /// y) with x=5, variable 0 gets a clone of 5 along with x's ValueType.
        /// </summary>
        private IEnumerable<Variable> MatchParametersWithValuesFromTable(Variable[] variables, ILParam[] parameters, ISymbolTable table)
        {
            for (var paramIdx = 0; paramIdx < variables.Length && paramIdx < parameters.Length; paramIdx++)
            {
                var matchedVariable = table.FindVariable(parameters[paramIdx].Value) ?? throw new SymbolNotFoundException(
                    $"Zmienna {parameters[paramIdx].Value} nie została odnaleziona. Numer instrukcji {Order}.");

                variables[paramIdx].Value = matchedVariable.Value.DeepClone() as ILParam;
                variables[paramIdx].ValueType = matchedVariable.ValueType;
                yield return variables[paramIdx];
            }
        }

        /// <summary>
        /// The Value reference is shared with the definition. Binding replaces Value instead of
        /// mutating it, so the definition keeps its own value.
        /// </summary>
        private IEnumerable<Variable> CreateNewCopiesOfVariablesFromFunction(ILFunction foundFunction)
        {
            foreach (var variableFromFunction in foundFunction.Variables)
            {
                yield return new Variable
                {
                    Name = variableFromFunction.Name,
                    Type = variableFromFunction.Type,
                    Value = variableFromFunction.Value,
                    ValueType = variableFromFunction.ValueType,
                    VariableType = variableFromFunction.VariableType
                };
            }
        }

        /// <summary>
        /// Instructions are deep-cloned so that resolving them for this call never alters the
        /// stored function.
        /// </summary>
        private IEnumerable<ILObject> CreateNewCopiesOfInstuctionsFromFunction(ILFunction foundFunction)
        {
            foreach (var il in foundFunction.Instructions)
            {
                yield return il.DeepClone();
            }
        }

        /// <summary>
        /// This is an iterator, so the Visit check runs only when enumeration starts. Only copies
        /// implementing ICreatesInstruction contribute output.
        /// </summary>
        public IEnumerable<IInstruction> CreateMany()
        {
            if (_targetFunction == null) throw new InvalidOperationException("Function has not been matched with symbol table");
            foreach (var instruction in _instructions.OfType<ICreatesInstruction>())
            {
                yield return instruction.Create();
            }
        }

        public override ILObject DeepClone()
        {
            // The clone copies the name and gets new ILParam objects but no resolved state, so it
            // needs its own Visit.
            return new ILFunctionCall(FunctionName, Parameters.Select(p => new ILParam(p.Value, p.Name, p.Type, p.OperandType)).ToArray()) { Label = Label};
        }

        #endregion
    }
}
