/*
 * Compares variables by name alone, using ordinal string equality, with null equal only to null.
 * SymbolTable.Insert relies on this to treat a redeclared name as already present.
 */
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Models
{
    public class VariablesNamesComparer : IEqualityComparer<Variable>
    {
        public static VariablesNamesComparer Default { get; } = new VariablesNamesComparer();

        public bool Equals(Variable x, Variable y)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            // Equality rests only on the name.
            return string.Equals(x.Name, y.Name);
        }

        /// <summary>
        /// Hashes only the name, consistent with Equals, so variables that are equal by name share
        /// a hash.
        /// </summary>
        public int GetHashCode(Variable obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
