/*
 * Mutable start address and register count; MemorySector builds lists of these to describe its
 * blocks.
 */
namespace IxvoNix.Core.DataIO
{
    public class AddressPair
    {
        public int StartAddress { get; set; }
        public int RegistersCount { get; set; }

        public AddressPair(int startAddress, int registersCount)
        {
            StartAddress = startAddress;
            RegistersCount = registersCount;
        }
    }
}
