/*
 * Holds an unsigned argument together with a one-byte type tag.
 */
namespace IxvoNix.Logic.Instructions.Models.Symbols
{
    public class Address
    {
        public uint Argument { get; set; }

        public byte Type { get; set; }
    }
}
