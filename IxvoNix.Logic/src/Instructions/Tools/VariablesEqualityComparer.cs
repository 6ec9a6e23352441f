using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Tools
{
    /// <summary>
    /// Treats variables as equal when name, variable type, value type and constant value
    /// match.
    /// </summary>
    public class VariablesEqualityComparer : IEqualityComparer<Variable>
    {
        public static IEqualityComparer<Variable> Default { get; } = new VariablesEqualityComparer();

        public bool Equals(Variable x, Variable y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Compare each field directly rather than relying on hashes.
            return object.Equals(x.Name, y.Name)
                && object.Equals(x.VariableType, y.VariableType)
                && object.Equals(x.ValueType, y.ValueType)
                && object.Equals(x.Value.Value, y.Value.Value);
        }

        public int GetHashCode(Variable obj)
        {
            var usefulHashCode = obj.Name.GetHashCode() ^ obj.VariableType.GetHashCode() ^ obj.ValueType.GetHashCode();

            // A variable whose constant value is null hashes by its name and types alone.
            var constValHash = obj.Value.Value?.GetHashCode();
            int? safeHash = (constValHash.HasValue)
                ? usefulHashCode ^ constValHash.GetValueOrDefault()
                : usefulHashCode;

            return safeHash ?? 0;
        }
    }
}
