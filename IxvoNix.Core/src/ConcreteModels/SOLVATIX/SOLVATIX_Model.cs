/*
 * Converts between the terminal's byte pages and the settings of eight tracks, where bit i of most
 * shared bytes belongs to the track at index i. Initialize must run first, because both Translate
 * methods index Tracks[0..7] directly. Translate(List<Byte[]>) overwrites every track setting and
 * rebuilds both duplication lists from the pages, resolving source tracks through IHasTracks
 * objects reached from the hierarchy top. Translate() starts from a deep clone of Basis, writes
 * the same fields back and returns the new pages. Acoustic and negation bits are gathered into
 * 16-byte scratch arrays, two bytes per track, and spliced into their pages at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

using Common.Library;
using Common.Library.Attributes;

using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels.SOLVATIX
{
    /// <summary>
    /// Model of an SOLVATIX module with eight input tracks; maps terminal byte pages to per-track
    /// settings and back, where bit i of a shared byte belongs to track i.
    /// </summary>
    public class SOLVATIX_Model : ConfigurationObject, IHasTracks, IManagesLogicPointsDuplications
    {
        #region Static Fields

        /// <summary>
        /// Delay step: a stored byte b means b * 100 in Delay, so byte 7 reads as 700.
        /// </summary>
        private const int DELAY_RESOLUTION = 100;

        #endregion // Static Fields

        #region Instance Fields

        /// <summary>
        /// Null until Initialize runs or deserialization sets it.
        /// </summary>
        private List<Track> tracks;

        #endregion // Instance Fields

        #region Instance Properties

        [Parameterizable()]
        public List<Track> Tracks
        {
            get => this.tracks;
            set => this.SetProperty(ref this.tracks, value);
        }

        #endregion // Instance Properties

        #region .ctor

        #region .ctor : Parameterless constructor for deserialization

        [JsonConstructor]
        private SOLVATIX_Model()
        {
        }

        #endregion // .ctor : Parameterless constructor for deserialization

        #region .ctor

        public SOLVATIX_Model(String _header, Int32 _ID, ConfigurationObject _parent) 
            : base(_header, _ID, _parent)
        {
        }

        #endregion // .ctor

        #endregion // .ctor

        #region Instance Methods

        public override void Initialize()
        {
            base.Initialize();
            
            // Initialize tracks
            var numTracks = 8;
            // Replaces the whole list, discarding any earlier tracks and their settings.
            this.Tracks = new List<Track>();
            // i takes 1, 3, ..., 15, so names run from "Piny 1-2" to "Piny 15-16" and addresses i
            // / 2 + 1 run 1..8; address k + 1 is what Translate matches when it resolves track
            // duplications.
            for (Int32 i = 1; i <= numTracks * 2; i += 2)
            {
                this.Tracks.Add(
                    new Track(this, $"Piny {i}-{i + 1}", (byte)(i / 2 + 1))
                        );
            }
        }

        public List<TrackBase> GetTracks()
        {
            // Returns a new list on each call; the Track objects in it are the same instances held
            // in Tracks.
            return this.Tracks.Cast<TrackBase>().ToList();
        }

        #region Implementation of ConfigurationObject

        /// <summary>
        /// Преобразовывает данные, полученные с терминала в параметры, отображаемые в интерфейсе.
        /// </summary>
        /// <param name="rawData">Данные, полученные с терминала.</param>
        public override void Translate(List<Byte[]> rawData)
        {
            // The base part runs first; the rest reads fixed page indices, so rawData must hold at
            // least pages 0..33 plus the label pages from NumConfigurationHalfPages onward.
            base.Translate(rawData);

            // 16 acoustic bytes, two per track: byte 15 of page 2 followed by bytes 1..15 of page
            // 3; Translate() splits them back the same way.
            var acousticData = rawData[2].Skip(15).Take(1).Concat(rawData[3].Skip(1).Take(15)).ToArray();
            // 16 negation bytes from page 32 bytes 1..15 and page 33 byte 1; slot j of track i
            // owns bit j % 8 of byte i * 2 + j / 8, shared by the track and logical-point entries
            // in that slot.
            var negationData = rawData[32].Skip(1).Take(15).Concat(rawData[33].Skip(1).Take(1)).ToArray();

            for (Int32 i = 0; i < 8; i++)
            {
                for (Int32 j = 0; j < 6; j++)
                {
                    // Activation button j sits in page 2 byte j + 1, bit i.
                    this.Tracks[i].ActivationButtons[j].Prop = BitUtils.IsBitSet(rawData[2][j + 1], i);
                }

                this.Tracks[i].PowerVanish1                 = BitUtils.IsBitSet(rawData[2][7], i);
                this.Tracks[i].PowerVanish2                 = BitUtils.IsBitSet(rawData[2][8], i);
                this.Tracks[i].AcousticBlockadeIgnore       = BitUtils.IsBitSet(rawData[2][9], i);
                this.Tracks[i].WorkType                     = BitUtils.IsBitSet(rawData[2][10], i);
                this.Tracks[i].Options[2].Prop              = BitUtils.IsBitSet(rawData[2][11], i);
                this.Tracks[i].MalfunctionSignalization     = BitUtils.IsBitSet(rawData[2][12], i);
                this.Tracks[i].Options[0].Prop              = BitUtils.IsBitSet(rawData[2][13], i);
                this.Tracks[i].AcousticBlockadeSignalization= BitUtils.IsBitSet(rawData[2][14], i);

                // Options are not contiguous: Options[0] is page 2 byte 13, Options[1] is page 4
                // byte 1, Options[2] is page 2 byte 11.
                this.Tracks[i].Options[1].Prop              = BitUtils.IsBitSet(rawData[4][1], i);
                this.Tracks[i].EnableCancel                 = BitUtils.IsBitSet(rawData[4][10], i);
                // Page 4 bytes 2..9 hold one delay byte per track, e.g. track 3 reads byte 5.
                this.Tracks[i].Delay                        = rawData[4][2 + i] * DELAY_RESOLUTION;

                for (Int32 j = 0; j < 16; j++)
                {
                    // Bit j maps to matrix cell [j / 4, j % 4]; e.g. track 3 with j = 10 reads
                    // byte 7, bit 2 into Acoustics[2, 2].
                    this.Tracks[i].Acoustics[j / 4, j % 4].Prop =
                        BitUtils.IsBitSet(acousticData[i * 2 + j / 8], j % 8);
                }

                // Both lists are rebuilt from scratch on every read, so entries held only in
                // memory are lost.
                this.Tracks[i].TrackSignalDuplications.Clear();
                this.Tracks[i].LogicalPointDuplications.Clear();
                // Candidate source modules come from the hierarchy top's children with the parent
                // included; with no parent this is null and every set bit falls back to
                // TrackDuplication.CreateNew.
                var hasTracks = this.Parent?.GetHierarchyTop().Children.With(this.Parent).OfType<IHasTracks>().ToList();
                for (Int32 j = 0; j < 15; j++)
                {
                    // Page i + 6 holds the source module address for each of 15 slots; 255 and 0
                    // both mean the slot is empty, and the mask page is then ignored for that
                    // slot.
                    if (rawData[i + 6][j + 1] != 255 && rawData[i + 6][j + 1] != 0)
                    {
                        
                        // Null when no module has that address, which also sends every set bit to
                        // CreateNew.
                        var trackBases = hasTracks
                            ?.FirstOrDefault(x => x.Address == rawData[i + 6][j + 1])
                            ?.GetTracks()
                            .ToArray();

                        // Page i + 14 is a bit mask of source tracks, where bit k means track
                        // address k + 1, so one slot with several bits set yields several
                        // duplications sharing one negation bit.
                        for (Byte k = 0; k < 8; k++)
                        {
                            if (BitUtils.IsBitSet(rawData[i + 14][j + 1], k))
                            {
                                var signal = trackBases?.FirstOrDefault(x => x.Address == k + 1);
                                if (signal != null)
                                {
                                    var duplication = TrackDuplication.CreateFromTrack(signal);
                                    duplication.IsNegation = BitUtils.IsBitSet(negationData[i * 2 + j / 8], j % 8);
                                    this.Tracks[i].TrackSignalDuplications.Add(duplication);
                                }
                                else
                                {
                                    // Keeps the raw module address and track number when the
                                    // source track cannot be found in the hierarchy.
                                    var duplication = TrackDuplication.CreateNew(
                                        rawData[i + 6][j + 1],
                                        Convert.ToByte(k + 1)
                                    );
                                    duplication.IsNegation = BitUtils.IsBitSet(negationData[i * 2 + j / 8], j % 8);
                                    this.Tracks[i].TrackSignalDuplications.Add(duplication);
                                }
                            }
                        }
                    }

                    // Page i + 24 holds logical point numbers; only 255 marks an empty slot here,
                    // so 0 is kept as a number.
                    if (rawData[i + 24][j + 1] != 255)
                    {
                        var lpd = new LogicalPointDuplication
                        {
                            Number = rawData[i + 24][j + 1],
                            IsNegation = BitUtils.IsBitSet(negationData[i * 2 + j / 8], j % 8)
                        };

                        this.Tracks[i].LogicalPointDuplications.Add(lpd);
                    }
                }
            }

            // Labels follow the configuration pages: the module uses pages
            // NumConfigurationHalfPages and +1, and track i uses the pair at +(i + 1) * 2, e.g.
            // track 0 at +2/+3 and track 7 at +16/+17.
            this.Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1], 16, 1);
            for (Int32 i = 0; i < 8; i++)
            {
                this.Tracks[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + (i + 1)*2], rawData[NumConfigurationHalfPages + (i + 1) * 2+1], 16, 1);
            }
        }

        /// <summary>
        /// Преобразовывает текущую конфигурацию объекта в массив байтов, который можно отправить на терминал. 
        /// </summary>
        public override List<Byte[]> Translate()
        {
            // Cloning Basis keeps every byte this method does not write and leaves Basis itself
            // unchanged.
            var data = this.Basis.DeepClone();
            // Starts at zero, so every acoustic bit comes from the matrix; negation bytes start
            // from the clone instead, which keeps bit 7 of each track's second byte, a bit no slot
            // writes.
            var acousticData = new Byte[16];
            var negationData =
                data[32].Skip(1).Take(15).Concat(data[33].Skip(1).Take(1)).ToArray();


            for (Int32 i = 0; i < 8; i++)
            {
                // When the parent is an MLGBase with a nonzero binding type, bit 1 of that type
                // sets page 1 byte 1 bit i for all eight tracks alike and WorkWithLogicalPoints is
                // ignored; e.g. binding value 2 sets every bit, value 1 clears them.
                if (this.Parent != null &&
                    this.Parent is MLGBase parentMlg &&
                    (Int32)parentMlg.DeviceBindingType > 0)
                {
                    BitUtils.ToggleBit(ref data[1][1], i, BitUtils.IsBitSet((byte)parentMlg.DeviceBindingType, 1));
                }
                else
                {
                    BitUtils.ToggleBit(ref data[1][1], i, this.Tracks[i].WorkWithLogicalPoints);
                }

                for (Int32 j = 0; j < 6; j++)
                {
                    BitUtils.ToggleBit(ref data[2][j + 1], i, this.Tracks[i].ActivationButtons[j].Prop);
                }

                BitUtils.ToggleBit(ref data[2][7], i, this.Tracks[i].PowerVanish1);
                BitUtils.ToggleBit(ref data[2][8], i, this.Tracks[i].PowerVanish2);
                BitUtils.ToggleBit(ref data[2][9], i, this.Tracks[i].AcousticBlockadeIgnore);
                BitUtils.ToggleBit(ref data[2][10], i, this.Tracks[i].WorkType);
                BitUtils.ToggleBit(ref data[2][11], i, this.Tracks[i].Options[2].Prop);
                BitUtils.ToggleBit(ref data[2][12], i, this.Tracks[i].MalfunctionSignalization);
                BitUtils.ToggleBit(ref data[2][13], i, this.Tracks[i].Options[0].Prop);
                BitUtils.ToggleBit(ref data[2][14], i, this.Tracks[i].AcousticBlockadeSignalization);
                BitUtils.ToggleBit(ref data[4][1], i, this.Tracks[i].Options[1].Prop);
                BitUtils.ToggleBit(ref data[4][10], i, this.Tracks[i].EnableCancel);

                // Integer division truncates: Delay 750 writes 7 and reads back as 700.
                data[4][2 + i] = (Byte) (this.Tracks[i].Delay / DELAY_RESOLUTION).LimitToRange(0, 255);
                
                for (Int32 j = 0; j < 16; j++)
                {
                    BitUtils.ToggleBit(ref acousticData[i * 2 + j / 8], j % 8, this.Tracks[i].Acoustics[j / 4, j % 4].Prop);
                }

                // Only the first 15 entries of each list fit; later entries are not written.
                for (Int32 j = 0; j < 15; j++)
                {
                    if (j < this.Tracks[i].LogicalPointDuplications.Count)
                    {
                        data[i + 24][j + 1] = this.Tracks[i].LogicalPointDuplications[j].Number;
                        BitUtils.ToggleBit(ref negationData[i * 2 + j / 8], j % 8, this.Tracks[i].LogicalPointDuplications[j].IsNegation);
                    }
                    else
                    {
                        // 255 marks an unused logical point slot, matching the read side.
                        data[i + 24][j + 1] = 255;
                        BitUtils.ToggleBit(ref negationData[i * 2 + j / 8], j % 8, false);
                    }

                    // Runs after the logical-point branch, so when both lists have an entry in
                    // slot j the negation bit ends up taken from the track duplication.
                    if (j < this.Tracks[i].TrackSignalDuplications.Count)
                    {
                        data[i + 6][j + 1] = this.Tracks[i].TrackSignalDuplications[j].ParentAddress;
                        // The mask is cleared and a single bit set, so each written slot carries
                        // one source track even when the read side produced several entries from
                        // one slot.
                        data[i + 14][j + 1] = 0;
                        BitUtils.SetBit(ref data[i + 14][j + 1], this.Tracks[i].TrackSignalDuplications[j].Address - 1);
                        BitUtils.ToggleBit(ref negationData[i * 2 + j / 8], j % 8, this.Tracks[i].TrackSignalDuplications[j].IsNegation);
                    }
                    else
                    {
                        data[i + 6][j + 1] = 255;
                        data[i + 14][j + 1] = 0;
                        // Re-applies the logical-point negation so an empty track slot does not
                        // clear it.
                        BitUtils.ToggleBit(ref negationData[i * 2 + j / 8], j % 8,
                            j < this.Tracks[i].LogicalPointDuplications.Count && this.Tracks[i].LogicalPointDuplications[j].IsNegation);
                    }
                }
            }

            // Acoustic byte 0 goes to page 2 byte 15 and bytes 1..15 to page 3 bytes 1..15,
            // mirroring the read side.
            data[2][15] = acousticData[0];
            Array.Copy(acousticData, 1, data[3], 1, 15);

            // Negation byte 15 goes to page 33 byte 1 and bytes 0..14 to page 32 bytes 1..15.
            data[33][1] = negationData.Last();
            Array.Copy(negationData.Take(15).ToArray(), 0, data[32], 1, 15);

            StandardLabelTranslator.TranslateCopy(this.Header, 16, 1, data[NumConfigurationHalfPages], data[NumConfigurationHalfPages + 1]);

            for (Int32 i = 0; i < 8; i++)
            {
                StandardLabelTranslator.TranslateCopy(this.Tracks[i].Header, 16, 1, data[NumConfigurationHalfPages + (i + 1)*2], data[NumConfigurationHalfPages + (i + 1)*2 + 1]);
            }

            return data;
        }

        #endregion // Implementation of ConfigurationObject

        #region Implementation of IMLG

        public Int32 GetAddress() => this.Address;

        #endregion // Implementation of IMLG

        #region Implementation of IManagesLogicPointsDuplications

        /// <summary>
        /// Метод должен возвращать все объекты, способные использовать дублирование точек выхода
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            // Returns the live Tracks list, so each Track is its own logic-point duplication user.
            return this.Tracks;
        }

        #endregion Implementation of IManagesLogicPointsDuplications
        #endregion // Instance Methods
    }
}
