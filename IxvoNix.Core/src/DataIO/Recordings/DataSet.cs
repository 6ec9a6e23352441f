namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// One recorded channel: its COMTRADE description and its raw samples. The indexer gives the raw
    /// sample, which the channel's multiplier and offset (analog channels) turn into a value.
    /// </summary>
    public abstract class DataSet
    {
        /// <summary>
        /// The packet the set belongs to; set when the set is put into a <see cref="Packet"/>.
        /// </summary>
        public Packet Parent { get; set; }

        /// <summary>
        /// Channel number in the COMTRADE file, counted from 1 within the analog or the digital channels.
        /// </summary>
        public int Index { get; set; }
        public string Name { get; set; }
        public string Phase { get; set; }
        public string CicuitComponent { get; set; }
        public short[] RawValues { get; set; }
        public bool IsDisplayed { get; set; }

        public short this[int sampleIndex] => RawValues[sampleIndex];
    }
}
