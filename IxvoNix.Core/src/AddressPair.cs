/*
 * Holds a start address and a single-byte count, both set by the constructor and freely settable
 * afterwards.
 */
namespace IxvoNix.Core
{
    public class AddressPair
    {
        public int StartAddress { get; set; }
        public int SingleByteCount { get; set; }
        public AddressPair(int startAddress, int singleByteCount)
        {
            StartAddress = startAddress;
            SingleByteCount = singleByteCount;
        }
    }
}
