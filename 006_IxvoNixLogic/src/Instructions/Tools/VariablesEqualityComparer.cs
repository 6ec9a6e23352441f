using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Tools
{
    /// <summary>
    /// Treats variables as equal when name, variable type, value type and constant value hash
    /// alike.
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

            // Equal hashes count as equal, so two different variables with colliding hashes
            // compare equal.
            return GetHashCode(x) == GetHashCode(y);
        }

        public int GetHashCode(Variable obj)
        {
            var usefulHashCode = obj.Name.GetHashCode() ^ obj.VariableType.GetHashCode() ^ obj.ValueType.GetHashCode();

            // A variable whose constant value is null always hashes to 0, whatever its name.
            var constValHash = obj.Value.Value?.GetHashCode();
            int? safeHash = (constValHash.HasValue)
                ? usefulHashCode ^ constValHash.GetValueOrDefault()
                : default(int?);

            return safeHash ?? 0;
        }
    }
}
