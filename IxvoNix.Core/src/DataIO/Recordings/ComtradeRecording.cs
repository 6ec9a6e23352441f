using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// A recording as COMTRADE describes it: station and device, channel counts, the channels,
    /// line frequency, sample rates, start and trigger times and the time multiplier. The channels
    /// are kept in <see cref="Packets"/>; AnalogChannels and DigitalChannels read them from there,
    /// and setting them replaces the packet of that kind.
    /// </summary>
    public class ComtradeRecording
    {
        public string StationName { get; set; }
        public int DeviceId { get; set; }
        public int NumOfChannels { get; set; }
        public int NumOfAnalogChannels { get; set; }
        public int NumOfDigitalChannels { get; set; }
        public double Frequency { get; set; }
        public int NRates { get; set; }
        public SampleRateInfo[] SampleRates { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime TriggerTime { get; set; }
        public double TimeMultiplier { get; set; } = 1.0;

        public List<Packet> Packets { get; set; } = new List<Packet>();

        /// <summary>
        /// The analog sets of all analog packets, in packet order.
        /// </summary>
        public AnalogDataSet[] AnalogChannels
        {
            get => GetSets<AnalogDataSet>(DATA_TYPE.ANALOG);
            set => ReplaceSets(DATA_TYPE.ANALOG, value);
        }

        /// <summary>
        /// The digital sets of all binary packets, in packet order.
        /// </summary>
        public DigitalDataSet[] DigitalChannels
        {
            get => GetSets<DigitalDataSet>(DATA_TYPE.BINARY);
            set => ReplaceSets(DATA_TYPE.BINARY, value);
        }

        private T[] GetSets<T>(DATA_TYPE type) where T : DataSet
        {
            var sets = new List<T>();
            foreach (var packet in Packets)
            {
                if (packet.Type != type)
                    continue;
                foreach (var set in packet.Sets)
                {
                    if (set is T typedSet)
                        sets.Add(typedSet);
                }
            }
            return sets.ToArray();
        }

        private void ReplaceSets(DATA_TYPE type, IEnumerable<DataSet> sets)
        {
            Packets.RemoveAll(x => x.Type == type);
            if (sets != null && sets.Any())
            {
                Packets.Add(new Packet(sets));
            }
        }
    }
}
