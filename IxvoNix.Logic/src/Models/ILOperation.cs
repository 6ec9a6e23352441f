/*
 * Models one instruction-list operation that is built in two steps. Visit looks up the Operation
 * and resolves the parameter into type, argument and index, and Create packs those into an
 * Instruction. Create throws until Visit has succeeded. DeepClone copies only the name, parameter
 * and label, so a clone must be visited again.
 */
using IxvoNix.Logic.Exceptions;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Models.Data;
using IxvoNix.Logic.Instructions.Models.InstructionList;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Instructions.Services;
using System;

namespace IxvoNix.Logic.Models
{
    public class ILOperation : ILObject, Instructions.Interfaces.NewInterfaces.ILObjectInterfaces.IRequiresResolver, Instructions.Interfaces.NewInterfaces.ILObjectInterfaces.ICreatesInstruction
    {
        /// <summary>
        /// These stay null until Visit stores the resolver's results, and Create checks all three.
        /// </summary>
        protected int? _argument, _index, _type;

        public string OperationName { get; protected set; }
        public Operation Operation { get; protected set; }
        public ILParam Parameter { get; protected set; }

        public ILOperation(string op, ILParam parameter)
        {
            // A null name or parameter throws ArgumentException, not ArgumentNullException.
            OperationName = op ?? throw new ArgumentException("Invalid value of instruction operator string");
            Parameter = parameter ?? throw new ArgumentException("Did not pass parameter value for ilOperation");
        }

        public virtual IInstruction Create()
        {
            if (Operation is null || !_argument.HasValue || !_index.HasValue || !_type.HasValue)
                throw new InvalidOperationException("Operand has not been matched with symbol table");

            // Const takes ConstOverride when it has a value and otherwise tells whether the
            // parameter is a constant; FirstFlag and SecondFlag become Negated and Bracket.
            return new Instruction
            {
                Name = Operation.Operator,
                Code = Operation.Code,
                Argument = _argument.Value,
                Const = Operation.ConstOverride ?? Parameter.OperandType == Enums.OperandType.Constant,
                Negated = Operation.FirstFlag,
                Bracket = Operation.SecondFlag,
                Index = _index.Value,
                HasLabel = !string.IsNullOrEmpty(Label),
                Type = _type.Value
            };
        }

        public virtual void Visit(IOperationsResolver resolver)
        {
            // An unknown operation throws before Resolve runs, leaving any earlier resolved fields
            // unchanged.
            Operation = resolver.Table.FindOperation(OperationName) ??
                throw new SymbolNotFoundException($"Operacja {OperationName} nie została znaleziona wśród funkcji wbudowanych. Numer instrukcji {Order}.");

            var tuple = resolver.Resolve(OperationName, Parameter, Order);

            _type = tuple.Type;
            _argument = tuple.Argument;
            _index = tuple.Index;
        }

        public override ILObject DeepClone()
        {
            return new ILOperation(OperationName, new ILParam(Parameter.Value, Parameter.Name, Parameter.Type, Parameter.OperandType))
            {
                Label = Label,
            };
        }
    }
}
