/*
 * Matches an address string against the four address forms of a memory cell. Null or empty input,
 * or a null cell, returns false.
 */
using IxvoNix.Logic.Models;

namespace IxvoNix.Logic.Instructions.Models.Comparers
{
    public class RelativeAddressComparer
    {
        public static RelativeAddressComparer Default { get; } = new RelativeAddressComparer();

        public bool IsMatch (string relativeAddressString, Memory memoryCell)
        {
            if( string.IsNullOrEmpty( relativeAddressString ) || memoryCell == null )
            {
                return false;
            }

            // Removes surrounding whitespace and every '%'. For example, " %A1 " becomes "A1"
            // before the ordinal, case-sensitive comparisons. Input made only of whitespace trims
            // to an empty string.
            var str = relativeAddressString.Trim().Replace( "%", "" );

            return string.Equals(str, memoryCell.ByteAddr_1) ||
                string.Equals(str, memoryCell.ByteAddr_2) ||
                string.Equals(str, memoryCell.WordAddr) ||
                string.Equals(str, memoryCell.DwordAddr);
        }
    }
}
