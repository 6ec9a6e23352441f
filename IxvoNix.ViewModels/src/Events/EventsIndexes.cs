/*
 * Mutable value type holding a capacity plus read and write positions.
 */
namespace IxvoNix.ViewModels.Events
{
    public struct EventsIndexes
    {
        public ushort Capacity { get; set; }
        public ushort ReadIndex { get; set; }
        public ushort WriteIndex { get; set; }
    }
}
