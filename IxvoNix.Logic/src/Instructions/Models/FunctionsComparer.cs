using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Models.InstructionList;

namespace IxvoNix.Logic.Instructions.Models
{
    /// <summary>
    /// Functions count as equal when name and parameter count agree, so overloads differing in
    /// parameter count can coexist.
    /// </summary>
    public class FunctionsComparer : IEqualityComparer<ILFunction>
    {
        public static FunctionsComparer Default { get; } = new FunctionsComparer();

        public bool Equals(ILFunction x, ILFunction y)
        {
            if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
            {
                return true;
            }

            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }

            return x.Name == y.Name && x.Variables.Length == y.Variables.Length;
        }

        public int GetHashCode(ILFunction obj)
        {
            return (obj.Name.GetHashCode() ^ obj.Variables.Length.GetHashCode());
        }
    }
}
