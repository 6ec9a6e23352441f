using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules
{
    /// <summary>
    /// A binary inputs module (MWE) of CZAZ-NT. Its pages are one half-page per track (filtering
    /// times at bytes 1 and 3, the excitement threshold word at 5 with the input voltage kind in
    /// bit 15, the vanish threshold at 7), then the module names and the track labels.
    /// </summary>
    public class CZAZNT_MWE_Model : CZAZNTModuleBase, IHasTracks
    {
        public const int NUMBER_OF_TRACKS = 10;

        private List<MWETrack> tracks;

        public List<MWETrack> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        [JsonConstructor]
        protected CZAZNT_MWE_Model()
        { }

        public CZAZNT_MWE_Model(string _header, int _ID, ConfigurationObject _parent = null) : base(_header, _ID, _parent)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Tracks = Enumerable.Range(1, NUMBER_OF_TRACKS).Select(i => new MWETrack(this, $"Tor {i}", $"WE{i:00}", (byte)i)).ToList();
        }

        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            for (int i = 0; i < Tracks.Count; i++)
            {
                Tracks[i].FilitrationExcitementTime = Translator.ToUInt16(raw[i], 1);
                Tracks[i].FilitrationVanishTime = Translator.ToUInt16(raw[i], 3);
                ushort threshold = Translator.ToUInt16(raw[i], 5);
                Tracks[i].InputVoltage = BitUtils.IsBitSet(threshold, 15);
                Tracks[i].ExcitementThreshold = (ushort)(threshold & 0x7FFF);
                Tracks[i].VanishThreshold = Translator.ToUInt16(raw[i], 7);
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
                Translator.InsertUInt16(Tracks[i].FilitrationExcitementTime, result[i], 1);
                Translator.InsertUInt16(Tracks[i].FilitrationVanishTime, result[i], 3);
                Translator.InsertUInt16((ushort)((Tracks[i].ExcitementThreshold & 0x7FFF) | (Tracks[i].InputVoltage ? 0x8000 : 0)), result[i], 5);
                Translator.InsertUInt16(Tracks[i].VanishThreshold, result[i], 7);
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
