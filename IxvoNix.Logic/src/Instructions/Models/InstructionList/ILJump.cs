/*
 * A jump to a named label. Construction stores only the operator and target names. Visit then
 * looks up the operation and the label's pointer in the resolver's symbol table. Create may be
 * called only after that, and it builds an Instruction whose Argument is the label pointer.
 * DeepClone copies only the names and Label, so a clone needs Visit again before Create.
 */
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using IxvoNix.Logic.Instructions.Interfaces.NewInterfaces.ILObjectInterfaces;
using IxvoNix.Logic.Instructions.Models.Symbols;
using IxvoNix.Logic.Instructions.Services;
using System;

namespace IxvoNix.Logic.Instructions.Models.InstructionList
{
    public class ILJump : ILObject, IRequiresResolver, ICreatesInstruction
    {
        public string OperationName { get; protected set; }
        public Operation Operation { get; protected set; }
        public string TargetName { get; protected set; }
        protected double? _argument = null;
        protected int? _index = null;

        public ILJump ( string op, string label )
        {
            // A null operator or label throws ArgumentException rather than ArgumentNullException.
            OperationName = op ?? throw new ArgumentException( "Invalid value of instruction operator string" );
            TargetName = label ?? throw new ArgumentException( "Did not pass label value for ILJump" );
        }

        public void Visit( IOperationsResolver resolver )
        {
            // If FindLabel yields null, reading Pointer on the next line throws.
            Operation = resolver.Table.FindOperation( OperationName );
            var label = resolver.Table.FindLabel( TargetName );
            // The label's pointer becomes the jump argument, and the index is fixed at 0.
            _argument = label.Pointer;
            _index = 0;
        }

        public IInstruction Create( )
        {
            // This guard ensures Visit has run; otherwise Operation and both fields are still
            // unset.
            if( Operation == null || !_argument.HasValue || !_index.HasValue )
            {
                throw new InvalidOperationException( "Operand has not been matched with symbol table" );
            }
            // Type is Constant because Argument holds the target pointer directly. The (int) cast
            // drops any fractional part of _argument.
            return new Instruction()
            {
                Name = Operation.Operator,
                Code = Operation.Code,
                Argument = (int)_argument,
                Const = false,
                Negated = Operation.FirstFlag,
                Bracket = Operation.SecondFlag,
                Index = (int)_index,
                HasLabel = !string.IsNullOrEmpty( Label ),
                Type = (int)Enums.OperandType.Constant
            };
        }

        public override ILObject DeepClone( )
        {
            return new ILJump( OperationName, TargetName )
            {
                Label = Label
            };
        }
    }
}
