using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules.Tracks;
using IxvoNix.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules
{
    /// <summary>
    /// A class representing the Solvatix module in configuration.
    /// </summary>
    public class ZSZ_SOLVATIX_Model : ConfigurationObject, IHasTracks, IManagesLogicPointsDuplications
    {
        #region

        /// <summary>
        /// The number of tracks in the Solvatix module.
        /// </summary>
        private const int NUMBER_OF_TRACKS = 8;

        #endregion

        #region

        /// <summary>
        /// Private field of Tracks property.
        /// </summary>
        private List<SOLVATIXTrack> tracks;

        #endregion

        #region Properties

        /// <summary>
        /// A collection of all tracks located in this module.
        /// </summary>
        public List<SOLVATIXTrack> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor needed for JSON deserialization.
        /// </summary>
        [JsonConstructor]
        private ZSZ_SOLVATIX_Model()
        { }

        /// <summary>
        /// Ctor initializes most basic properties of the class.
        /// </summary>
        /// <param name="_header">Header of this module.</param>
        /// <param name="_ID">Identifier of this module.</param>
        /// <param name="_parent">Parent of this module.</param>
        public ZSZ_SOLVATIX_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        #endregion

        #region ConfigurationObject
        /// <summary>
        /// Initializes the Tracks collection and adds tracks to it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Header = "Moduł wyjść";
            // Tracks are addressed 1 to 8, which matches the 1-based trackNum used by the manual
            // excitement controller.
            Tracks = new List<SOLVATIXTrack>(NUMBER_OF_TRACKS);
            for (int i = 1; i <= NUMBER_OF_TRACKS; ++i)
            {
                Tracks.Add(new SOLVATIXTrack(this, $"Tor {i}", (byte)i));
            }
        }
        #endregion

        #region IHasTracks
        /// <summary>
        /// A function for returning a list of child tracks.
        /// </summary>
        /// <returns>A list of <see cref="TrackBase"/> of this module.</returns>
        public List<TrackBase> GetTracks()
        {
            // This throws if Initialize has not run, because tracks is still null.
            return tracks.Cast<TrackBase>().ToList();
        }
        #endregion

        #region Translating
        /// <summary>
        /// Translates the header of the module and items from <paramref name="rawData"/> into the appropriate properties of tracks.
        /// </summary>
        /// <param name="rawData">The binary data from which configuration will be translated into this module.</param>
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);
            // Half-pages 0 to 7 are taken by Tracks index, so this relies on Initialize having
            // created exactly eight tracks.
            for (int i = 0; i < Tracks.Count; ++i)
            {
                List<LogicalPointDuplication> conds = new List<LogicalPointDuplication>(16);
                for (int j = 0; j <= 15; ++j)
                {
                    // 0xFF marks an empty slot, so skipped slots compact the list. A gap in the
                    // middle is not kept and the later conditions move up on the next write.
                    if (rawData[i][j + 1] != 0xFF)
                    {
                        conds.Add(new LogicalPointDuplication
                        {
                            Number = rawData[i][j + 1],
                            IsNegation = rawData[8][(2 * i) + (j / 8) + 1].IsBitSet(j % 8)
                        });
                    }
                }
                Tracks[i].LogicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>(conds);
                // Half-pages 9 to 12 each hold one 16-bit value per track at offset 1 + 2i.
                // Example: track 3 is at bytes 5 and 6.
                Tracks[i].ExcitementDelay = rawData[9].ToUInt16(1 + (i * 2));
                Tracks[i].VanishDelay = rawData[10].ToUInt16(1 + (i * 2));
                Tracks[i].MinimumExcitementTime = rawData[11].ToUInt16(1 + (i * 2));
                Tracks[i].MaximumExcitementTime = rawData[12].ToUInt16(1 + (i * 2));
                // Half-page 13 keeps the eight flags of a track in one byte at offset 1 + 2i; the
                // bit order here must match the bit order in Translate().
                Tracks[i].UseExcitementDelay = rawData[13][1 + (2 * i)].IsBitSet(0);
                Tracks[i].UseVanishDelay = rawData[13][1 + (2 * i)].IsBitSet(1);
                Tracks[i].UseMinimumExcitementTime = rawData[13][1 + (2 * i)].IsBitSet(2);
                Tracks[i].UseMaximumExcitementTime = rawData[13][1 + (2 * i)].IsBitSet(3);
                Tracks[i].HoldTillCancel = rawData[13][1 + (2 * i)].IsBitSet(4);
                Tracks[i].AdditionalFlagOne = rawData[13][1 + (2 * i)].IsBitSet(5);
                Tracks[i].AdditionalFlagTwo = rawData[13][1 + (2 * i)].IsBitSet(6);
                Tracks[i].IsNormallyClosed = rawData[13][1 + (2 * i)].IsBitSet(7);
            }
            // Labels follow the configuration half-pages; the module header uses the first pair
            // and track i uses the pair starting at NumConfigurationHalfPages + 2(i + 1).
            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1], 16, 1);
            for (int i = 0; i < NUMBER_OF_TRACKS; i++)
            {
                Tracks[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + ((i + 1) * 2)], rawData[NumConfigurationHalfPages + ((i + 1) * 2) + 1], 16, 1);
            }
        }

        /// <summary>
        /// Translates the properties of the module and its children into binary data.
        /// </summary>
        /// <returns>The actual binary representation of this logical module and its children.</returns>
        public override List<byte[]> Translate()
        {
            // The output starts from a copy of Basis, so bytes this method does not write keep
            // their stored values.
            List<byte[]> rawData = Basis.DeepClone();
            for (int i = 0; i < Tracks.Count; ++i)
            {
                for (int j = 0; j <= 15; ++j)
                {
                    // Only the first 16 conditions fit in a track's slots; any further ones are
                    // not written.
                    if (j < Tracks[i].LogicalPointDuplications.Count)
                    {
                        rawData[i][j + 1] = Tracks[i].LogicalPointDuplications[j].Number;
                        rawData[8][(2 * i) + (j / 8) + 1].ToggleBit(j % 8, Tracks[i].LogicalPointDuplications[j].IsNegation);
                    }
                    else
                    {
                        // Unused slots are written as 0xFF with their negation bit cleared, which
                        // is what the reader treats as empty.
                        rawData[i][j + 1] = 0xFF;
                        rawData[8][(2 * i) + (j / 8) + 1].ClearBit(j % 8);
                    }
                }
                rawData[9].InsertUInt16(Tracks[i].ExcitementDelay, 1 + (i * 2));
                rawData[10].InsertUInt16(Tracks[i].VanishDelay, 1 + (i * 2));
                rawData[11].InsertUInt16(Tracks[i].MinimumExcitementTime, 1 + (i * 2));
                rawData[12].InsertUInt16(Tracks[i].MaximumExcitementTime, 1 + (i * 2));
                rawData[13][1 + (2 * i)].ToggleBit(0, Tracks[i].UseExcitementDelay);
                rawData[13][1 + (2 * i)].ToggleBit(1, Tracks[i].UseVanishDelay);
                rawData[13][1 + (2 * i)].ToggleBit(2, Tracks[i].UseMinimumExcitementTime);
                rawData[13][1 + (2 * i)].ToggleBit(3, Tracks[i].UseMaximumExcitementTime);
                rawData[13][1 + (2 * i)].ToggleBit(4, Tracks[i].HoldTillCancel);
                rawData[13][1 + (2 * i)].ToggleBit(5, Tracks[i].AdditionalFlagOne);
                rawData[13][1 + (2 * i)].ToggleBit(6, Tracks[i].AdditionalFlagTwo);
                rawData[13][1 + (2 * i)].ToggleBit(7, Tracks[i].IsNormallyClosed);
            }
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1]);
            for (int i = 0; i < NUMBER_OF_TRACKS; ++i)
            {
                StandardLabelTranslator.TranslateCopy(Tracks[i].Header, 16, 1, rawData[NumConfigurationHalfPages + ((i + 1) * 2)], rawData[NumConfigurationHalfPages + ((i + 1) * 2) + 1]);
            }
            return rawData;
        }
        #endregion

        #region IManagesLogicPointsDuplications
        /// <summary>
        /// An accessor for <see cref="IUsesLogicPointsDuplication"/> of this module.
        /// </summary>
        /// <returns>A collection of suitable services aggregated here.</returns>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            // Every track exposes its own list of duplicated conditions.
            return Tracks;
        }
        #endregion
    }
}
