/*
 * Represents an operation known only by its operator name until it is resolved. Visit looks the
 * name up in the resolver's operation table and sets the argument and index to 0. Create then
 * builds an Instruction from the resolved Operation, so Visit must run first or Create throws
 * InvalidOperationException.
 */
using System;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Services;
using IxvoNix.Logic.Exceptions;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ILReturn : ILObject, IRequiresResolver, ICreatesInstruction
    {
        public string OperationName { get; protected set; }
        public Operation Operation { get; protected set; }

        /// <summary>
        /// Nullable so that Create can tell whether Visit has run; Visit always sets both to 0.
        /// </summary>
        protected double? _argument;
        protected int? _index;

        public ILReturn(string op)
        {
            OperationName = op ?? throw new ArgumentException("Invalid value of instruction operator string");
        }

        public void Visit(IOperationsResolver resolver)
        {
            // An unknown name throws SymbolNotFoundException, and the message includes Order.
            Operation = resolver.Table.FindOperation(OperationName) ?? throw new SymbolNotFoundException($"Operacja {OperationName} nie została znaleziona wśród funkcji wbudowanych. Numer instrukcji {Order}.");
            _argument = 0;
            _index = 0;
        }

        public IInstruction Create()
        {
            if (Operation == null || _argument == null || _index == null)
            {
                throw new InvalidOperationException("Operand has not been matched with symbol table");
            }

            return new Instruction
            {
                Name = Operation.Operator,
                Code = Operation.Code,
                Argument = (int) _argument,
                Const = false,
                Negated = Operation.FirstFlag,
                Bracket = Operation.SecondFlag,
                Index = (int) _index,
                HasLabel = !string.IsNullOrEmpty(Label),
                Type = 0
            };
        }

        /// <summary>
        /// The clone carries only OperationName, so it must be visited again before Create.
        /// </summary>
        public override ILObject DeepClone()
        {
            return new ILReturn(OperationName);
        }
    }
}
