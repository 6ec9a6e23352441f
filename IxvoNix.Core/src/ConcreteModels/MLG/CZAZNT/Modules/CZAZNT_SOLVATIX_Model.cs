using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// An outputs (relays) module of CZAZ-NT. Its pages are one half-page per track (excitement
    /// and vanish delays at bytes 1 and 3, minimum and maximum excitement times at 5 and 7), then
    /// the module names and the track labels.
    /// </summary>
    public class CZAZNT_SOLVATIX_Model : CZAZNTModuleBase, IHasTracks
    {
        public const int NUMBER_OF_TRACKS = 8;

        private List<SOLVATIXTrack> tracks;
        private bool hasHighbreaksRelays;

        public List<SOLVATIXTrack> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        /// <summary>
        /// The module carries high-break relays (older modules report it by their identificator).
        /// </summary>
        public bool HasHighbreaksRelays
        {
            get => hasHighbreaksRelays;
            set => SetProperty(ref hasHighbreaksRelays, value);
        }

        [JsonConstructor]
        protected CZAZNT_SOLVATIX_Model()
        { }

        public CZAZNT_SOLVATIX_Model(string _header, int _ID, ConfigurationObject _parent = null) : base(_header, _ID, _parent)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Tracks = Enumerable.Range(1, NUMBER_OF_TRACKS).Select(i => new SOLVATIXTrack(this, $"Tor {i}", $"WY{i:00}", (byte)i)).ToList();
        }

        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            for (int i = 0; i < Tracks.Count; i++)
            {
                Tracks[i].ExcitementDelay = Translator.ToUInt16(raw[i], 1);
                Tracks[i].VanishDelay = Translator.ToUInt16(raw[i], 3);
                Tracks[i].MinimumExcitementTime = Translator.ToUInt16(raw[i], 5);
                Tracks[i].MaximumExcitementTime = Translator.ToUInt16(raw[i], 7);
            }
            TranslateTrackLabels(raw, Tracks, Tracks.Count + MODULE_NAMES_HALF_PAGES);
        }

        /// <summary>
        /// Writes over a copy of the pages last read, so bytes not modelled here keep their values.
        /// </summary>
        public override List<byte[]> Translate()
        {
            var result = Cloner.DeepClone(Basis);
            for (int i = 0; i < Tracks.Count; i++)
            {
                Translator.InsertUInt16(Tracks[i].ExcitementDelay, result[i], 1);
                Translator.InsertUInt16(Tracks[i].VanishDelay, result[i], 3);
                Translator.InsertUInt16(Tracks[i].MinimumExcitementTime, result[i], 5);
                Translator.InsertUInt16(Tracks[i].MaximumExcitementTime, result[i], 7);
            }
            InsertTrackLabels(result, Tracks, Tracks.Count + MODULE_NAMES_HALF_PAGES);
            return result;
        }

        public List<TrackBase> GetTracks()
        {
            return Tracks.Cast<TrackBase>().ToList();
        }
    }
}
