using System;

namespace IxvoNix.Belroto.Measurements
{
    /// <summary>
    /// One information block of the recorder's memory card: the measurement's number, the sector
    /// its analog data starts at, the trigger's place in the ring of samples, its kind, start time
    /// and address. A block that could not be read is a Measurement with Index 0.
    /// </summary>
    public class Measurement
    {
        public int Index { get; set; }
        public uint Sector { get; set; }
        public int TriggerIndex { get; set; }
        public MEASUREMENT_TYPE Type { get; set; }
        public DateTime StartTime { get; set; }
        public int Address { get; set; }
        public TimeSpan Span { get; set; }
    }

    /// <summary>
    /// The kind byte of an information block (offset 15), kept as read; no caller names its values.
    /// </summary>
    public enum MEASUREMENT_TYPE : byte
    {
    }
}
