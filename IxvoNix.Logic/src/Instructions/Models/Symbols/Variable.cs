/*
 * Describes one declared variable: its name, its type text, its block kind, how it is initialized
 * and an optional parameter holding a value or address.
 */
using IxvoNix.Logic.Instructions.Parsers;
using IxvoNix.Logic.Enums;

namespace IxvoNix.Logic.Instructions.Models.Symbols
{
    public class Variable: IDeepCloneable<Variable>
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public ILParam Value { get; set; }

        public VariableType VariableType { get; set; }

        public SetValueType ValueType { get; set; }

        /// <summary>
        /// Value is cloned through its own DeepClone and cast with as, so a null Value stays null.
        /// </summary>
        public Variable DeepClone()
        {
            return new Variable()
            {
                Name = this.Name,
                Type = this.Type,
                Value = this.Value?.DeepClone() as ILParam,
                ValueType = this.ValueType,
                VariableType = this.VariableType
            };
        }
    }
}
