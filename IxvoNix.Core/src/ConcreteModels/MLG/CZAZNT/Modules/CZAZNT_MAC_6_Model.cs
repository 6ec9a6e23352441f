/*
 * Models a four-track analog current input module. Only the track labels move between the raw
 * pages and Tracks, and the track half-pages are returned as they are in Basis. Initialize must
 * run before either Translate, because both read Tracks.Count.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// An analog current inputs module (MAC-20MA, 4-20 mA) of CZAZ-NT. Its pages are one half-page per track, kept as read, then the module names and
    /// the track labels.
    /// </summary>
    public class CZAZNT_MAC_6_Model : CZAZNTModuleBase, IHasTracks
    {
        public const int NUMBER_OF_TRACKS = 4;

        private List<MAC_6_Track> tracks;

        public List<MAC_6_Track> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        [JsonConstructor]
        protected CZAZNT_MAC_6_Model()
        { }

        public CZAZNT_MAC_6_Model(string _header, int _ID, ConfigurationObject _parent = null) : base(_header, _ID, _parent)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // Builds tracks Tor 1 to Tor 4 with addresses 1 to 4 and replaces any earlier list.
            Tracks = Enumerable.Range(1, NUMBER_OF_TRACKS).Select(i => new MAC_6_Track(this, $"Tor {i}", (byte)i)).ToList();
        }

        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            // Labels follow the track half-pages and the module-name half-pages, so with four
            // tracks they begin at index 4 + MODULE_NAMES_HALF_PAGES.
            TranslateTrackLabels(raw, Tracks, Tracks.Count + MODULE_NAMES_HALF_PAGES);
        }

        public override List<byte[]> Translate()
        {
            // Only the labels are inserted into this clone; the track half-pages stay as they are
            // in Basis.
            var result = Cloner.DeepClone(Basis);
            InsertTrackLabels(result, Tracks, Tracks.Count + MODULE_NAMES_HALF_PAGES);
            return result;
        }

        public List<TrackBase> GetTracks()
        {
            return Tracks.Cast<TrackBase>().ToList();
        }
    }
}
