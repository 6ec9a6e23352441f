/*
 * Pairs a header with a fixed array of two-state tracks for one section of a module card. The
 * constructor copies the sequence with ToArray, so later changes to the source sequence are not
 * seen. The Create overloads default the header to an empty string, and Empty is a shared instance
 * with no tracks.
 */
using System.Collections.Generic;
using System.Linq;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT.Buffers
{
    public class TracksGroup
    {
        public string Header { get; }

        public ITwoStateTrack[] Tracks { get; }

        public static TracksGroup Empty { get; } = new TracksGroup("", Enumerable.Empty<ITwoStateTrack>());

        public TracksGroup(string header, IEnumerable<ITwoStateTrack> tracks)
        {
            Header = header;
            Tracks = tracks.ToArray();
        }

        public static TracksGroup Create(string header, IEnumerable<ITwoStateTrack> tracks) => new TracksGroup(header, tracks);
        public static TracksGroup Create(IEnumerable<ITwoStateTrack> tracks) => new TracksGroup("", tracks);
    }
}
