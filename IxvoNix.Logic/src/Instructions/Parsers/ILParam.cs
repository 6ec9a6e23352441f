/*
 * Holds one parsed operand or parameter: its text value, an optional name, the parameter kind, the
 * operand kind and a numeric data type.
 */
using System;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Models;

namespace IxvoNix.Logic.Instructions.Parsers
{
    public class ILParam : ILObject
    {
        /// <summary>
        /// Shared placeholder for a missing operand, with value "0" and an empty name;
        /// ExpressionParser, for example, gives it to the ")" operation it appends.
        /// </summary>
        public static ILParam Empty { get; } = new ILParam("0", "", ParameterType.Operand, OperandType.Constant);

        public ParameterType Type { get; set; }
        public OperandType OperandType { get; set; }
        /// <summary>
        /// Only the Constant constructor sets DataType, from the constant's type cast to int; the
        /// string constructor, and DeepClone, which goes through it, leave it at 0.
        /// </summary>
        public int DataType { get; set; }
        public string Value { get; set; }
        public string Name { get; set; }

        public ILParam(string value, string name = "", ParameterType type = ParameterType.Operand, OperandType operandType = OperandType.Constant)
        {
            Type = type;
            Name = name;
            Value = value;
            OperandType = operandType;
        }

        public ILParam(Constant constant, string name = "", ParameterType type = ParameterType.Operand, OperandType operandType = OperandType.Constant)
        {
            Type = type;
            Name = name;
            Value = constant.Value.ToString();
            DataType = (int) (constant.Type);
            OperandType = operandType;
        }

        public override ILObject DeepClone()
        {
            return new ILParam(Value, Name, Type, OperandType) {Label = Label};
        }
    }
}
