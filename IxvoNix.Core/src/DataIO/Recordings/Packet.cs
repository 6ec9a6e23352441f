using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.DataIO.Recordings
{
    /// <summary>
    /// A group of data sets of one kind within a recording. The packet becomes the Parent of each
    /// set it is made with.
    /// </summary>
    public class Packet
    {
        public DATA_TYPE Type { get; }
        public List<DataSet> Sets { get; }

        /// <summary>
        /// The kind is ANALOG when every set is analog, otherwise BINARY.
        /// </summary>
        public Packet(IEnumerable<DataSet> sets)
        {
            Sets = new List<DataSet>(sets);
            Type = Sets.All(x => x is AnalogDataSet) ? DATA_TYPE.ANALOG : DATA_TYPE.BINARY;
            foreach (var set in Sets)
            {
                set.Parent = this;
            }
        }
    }
}
