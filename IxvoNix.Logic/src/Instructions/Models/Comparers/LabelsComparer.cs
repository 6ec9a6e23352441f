/*
 * Compares labels by the XOR of the hash codes of Name and Pointer. Two nulls are equal, and a
 * single null is unequal to anything.
 */
using System.Collections.Generic;
using IxvoNix.Logic.Instructions.Models.Symbols;

namespace IxvoNix.Logic.Instructions.Models.Comparers
{
    public class LabelsComparer : IEqualityComparer<Label>
    {
        public static LabelsComparer Default { get; } = new LabelsComparer();
        public bool Equals( Label x, Label y )
        {
            if( x == null && y == null )
            {
                return true;
            }

            if( x == null || y == null )
            {
                return false;
            }

            // Equality rests only on the combined hashes, so any two labels whose hashes collide
            // also count as equal.
            return GetHashCode( x ) == GetHashCode( y );
        }

        public int GetHashCode( Label obj )
        {
            // A null obj, or a null Name, throws NullReferenceException here.
            return obj.Name.GetHashCode() ^ obj.Pointer.GetHashCode();
        }
    }
}
