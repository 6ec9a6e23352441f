/*
 * Converts between the terminal's paged byte layout for an eight-track module and per-track
 * settings that the interface edits. Initialize builds eight tracks with addresses 1 to 8, and
 * both Translate methods index Tracks[0] through Tracks[7], so Initialize, or deserialization with
 * eight tracks, must come first. Translate(rawData) gives bit i of a shared byte to track i, takes
 * whole bytes for delays and action codes, and reads labels from the half-pages after
 * NumConfigurationHalfPages. Translate() writes the same positions onto a deep copy of Basis. A
 * parent that is an MLGBase supplies one bit of page 1 on write.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

using Common.Library;
using Common.Library.Attributes;

using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.ConcreteModels.MWE
{
    /// <summary>
    /// Model of an MWE module with eight tracks, where bit i of most bytes belongs to track i.
    /// </summary>
    public class MWE_Model : ConfigurationObject, IHasTracks
    {
        #region Instance Fields

        /// <summary>
        /// Stays null after the parameterless constructor until Initialize or deserialization fills
        /// it.
        /// </summary>
        private List<Track> tracks;
        /// <summary>
        /// A single module-wide flag, kept in bit 0 of page 5 byte 14 rather than per track.
        /// </summary>
        private Boolean skipAcousticsCopy;

        #endregion // Instance Fields

        #region Instance Properties

        [Parameterizable()]
        public List<Track> Tracks
        {
            get => this.tracks;
            set => base.SetProperty(ref this.tracks, value);
        }

        #region Instance Properties : Ordinary Parameters

        [Parameter(false, true)]
        public Boolean SkipAcousticsCopy
        {
            get => this.skipAcousticsCopy;
            set => base.SetProperty(ref this.skipAcousticsCopy, value);
        }

        #endregion // Instance Properties : Ordinary Parameters
        #endregion // Instance Properties

        #region .ctor

        #region .ctor : Parameterless constructor for deserialization

        /// <summary>
        /// Newtonsoft calls this to build the object before setting properties, so no tracks are
        /// created here.
        /// </summary>
        [JsonConstructor]
        public MWE_Model()
        {
        }

        #endregion // .ctor : Parameterless constructor for deserialization

        #region .ctor

        public MWE_Model(String _header, Int32 _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
        }

        #endregion // .ctor

        #endregion // .ctor

        #region Instance Methods

        /// <summary>
        /// Replaces any existing Tracks with a new list. For i = 5 the track is named "Piny 5-6"
        /// and gets address 5 / 2 + 1 = 3.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Initialize tracks
            var numTracks = 8;
            this.Tracks = new List<Track>();
            for (Int32 i = 1; i <= numTracks * 2; i += 2)
            {
                this.Tracks.Add(
                    new Track(this, $"Piny {i}-{i + 1}", (byte)(i / 2 + 1))
                        );
            }
        }

        /// <summary>
        /// Adds no copying beyond the base clone and only casts the result to this type.
        /// </summary>
        public override Object Clone()
        {
            var result = (MWE_Model) base.Clone();

            return result;
        }

        /// <summary>
        /// Builds a new list on each call, holding the same Track objects.
        /// </summary>
        public List<TrackBase> GetTracks()
        {
            return this.Tracks.Cast<TrackBase>().ToList();
        }

        #region Implementation of IMLG

        public Int32 GetAddress() => this.Address;

        #endregion // Implementation of IMLG

        #region Implementation of ConfigurationObject

        /// <summary>
        /// Преобразовывает данные, полученные с терминала в параметры, отображаемые в интерфейсе.
        /// </summary>
        /// <param name="rawData">Данные, полученные с терминала.</param>
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            // The 16 acoustic bytes are bytes 2..15 of page 2 followed by bytes 1..2 of page 3;
            // byte j holds cell j for all tracks.
            var acousticData = rawData[2].Skip(2).Take(14).Concat(rawData[3].Skip(1).Take(2)).ToArray();

            for (Int32 i = 0; i < 8; i++)
            {
                // The enum value is 0 or 1, taken from bit i of page 2 byte 1.
                this.Tracks[i].VoltageInputType = (EXCITEMENT_TYPE)Convert.ToInt32(rawData[2][1].IsBitSet(i));

                for (Int32 j = 0; j < 16; j++)
                {
                    // Cell j goes to row j / 4 and column j % 4, so j = 6 lands at [1, 2] and j =
                    // 15 at [3, 3].
                    this.Tracks[i].Acoustics[j / 4, j % 4].Prop = acousticData[j].IsBitSet(i);
                }

                this.Tracks[i].OpticalSignalSlow = rawData[3][3].IsBitSet(i);
                this.Tracks[i].DuplicationSustain = rawData[3][4].IsBitSet(i);
                this.Tracks[i].DuplicationDelete = rawData[3][5].IsBitSet(i);
                this.Tracks[i].OpticalSignalFast = rawData[3][15].IsBitSet(i);

                // Only values 0 and 1 can come out, since a single bit is read.
                this.Tracks[i].InputVoltage = (INPUT_VOLTAGE)(rawData[3][6].IsBitSet(i) ? 1 : 0);
                    
                // Action codes above 11 are treated as unknown and fall back to the default.
                if (rawData[3][7 + i] <= 11)
                {
                    this.Tracks[i].ActionType = (ACTION_TYPE) rawData[3][7 + i];
                }
                else
                {
                    this.Tracks[i].ActionType = ACTION_TYPE.DEFAULT;
                }

                this.Tracks[i].AutoDeleteAfterVanish = rawData[5][4].IsBitSet(i);
                // A scale bit picks the units: 100 when set, 10 when clear. A byte of 50 reads as
                // 500 or 5000.
                this.Tracks[i].ExcitementDelay = rawData[4][i + 1] * (rawData[5][2].IsBitSet(i) ? 100 : 10);
                this.Tracks[i].VanishDelay = rawData[4][i + 9] * (rawData[5][3].IsBitSet(i) ? 100 : 10);
                // The vanish delay of track 8 comes from page 5 byte 1 rather than page 4 byte 16.
                if (i == 7)
                {
                    this.Tracks[i].VanishDelay = rawData[5][1] * (rawData[5][3].IsBitSet(i) ? 100 : 10);
                }
            }

            // Written back from the same bit at the end of Translate().
            this.SkipAcousticsCopy = rawData[5][14].IsBitSet(0);

            // Each label spans two half-pages: the module label at NumConfigurationHalfPages and
            // NumConfigurationHalfPages + 1, then track i at offset (i + 1) * 2, so track 0 uses
            // offsets 2 and 3.
            this.Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1], 16, 1);
            for (Int32 i = 0; i < 8; i++)
            {
                this.Tracks[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + (i + 1) * 2], rawData[NumConfigurationHalfPages + (i + 1) * 2 + 1], 16, 1);
            }
        }

        /// <summary>
        /// Преобразовывает текущую конфигурацию объекта в массив байтов, который можно отправить на терминал. 
        /// </summary>
        public override List<Byte[]> Translate()
        {
            // Starting from a copy of the base pages lets bytes this model does not manage keep
            // their received values.
            var data = this.Basis.DeepClone();

            for (Int32 i = 0; i < 8; i++)
            {
                // Without an MLGBase parent, bit i of page 1 byte 1 keeps its Basis value. With
                // one, every track gets bit 1 of the parent's binding type.
                if (this.Parent != null && 
                    this.Parent is MLGBase parentMLG)
                {
                    data[1][1].ToggleBit(i, ((Byte)parentMLG.DeviceBindingType).IsBitSet(1));
                }

                // A nonzero VoltageInputType sets bit i, which reads back as 1.
                data[2][1].ToggleBit(i, Convert.ToBoolean(this.Tracks[i].VoltageInputType));

                for (Int32 j = 0; j < 14; j++)
                {
                    // Cells j = 0 to 13 go to page 2 bytes 2 to 15, the same bytes the read takes
                    // them from.
                    data[2][j + 2].ToggleBit(i, this.Tracks[i].Acoustics[j / 4, j % 4].Prop);
                }

                // The last two acoustic cells sit on page 3, matching the layout used on read.
                data[3][1].ToggleBit(i, this.Tracks[i].Acoustics[3, 2].Prop);
                data[3][2].ToggleBit(i, this.Tracks[i].Acoustics[3, 3].Prop);

                data[3][3].ToggleBit(i, this.Tracks[i].OpticalSignalSlow);
                data[3][4].ToggleBit(i, this.Tracks[i].DuplicationSustain);
                data[3][5].ToggleBit(i, this.Tracks[i].DuplicationDelete);
                data[3][15].ToggleBit(i, this.Tracks[i].OpticalSignalFast);

                // Any InputVoltage above zero sets the bit, which reads back as value 1.
                data[3][6].ToggleBit(i, this.Tracks[i].InputVoltage > 0);
                // Each track owns a whole byte here, page 3 bytes 7 to 14.
                data[3][7 + i] = (Byte)this.Tracks[i].ActionType;
                data[5][4].ToggleBit(i, this.Tracks[i].AutoDeleteAfterVanish);
                
                // Delays from 40 to 2550 use the fine scale; 1234 is stored as 123 with the scale
                // bit clear.
                if (this.Tracks[i].ExcitementDelay <= 2550 && this.Tracks[i].ExcitementDelay >= 40)
                {
                    data[5][2].ClearBit(i);
                    // Integer division drops the last digit, so 1239 is stored as 123 and reads
                    // back as 1230.
                    data[4][i + 1] = (byte) (this.Tracks[i].ExcitementDelay / 10);
                }
                else if (this.Tracks[i].ExcitementDelay < 40)
                {
                    data[5][2].ClearBit(i);
                    // Delays below 40 are raised to the minimum byte of 4, which is 40 at the fine
                    // scale.
                    data[4][i + 1] = 4;
                }
                else if (this.Tracks[i].ExcitementDelay > 2550)
                {
                    // The scale bit makes the read multiply by 100. 2551 is stored as 25 and reads
                    // back as 2500.
                    data[5][2].SetBit(i);
                    // Delays above 2550 use the coarse scale; 3456 is stored as 34.
                    data[4][i + 1] = (byte) (this.Tracks[i].ExcitementDelay / 100);
                }
                else
                {
                    throw new Exception("ExcitementDelay delay was beyond limits");
                }

                if (this.Tracks[i].VanishDelay <= 2550 && this.Tracks[i].VanishDelay >= 40)
                {
                    // The vanish delay uses the same three ranges as the excitement delay, with
                    // its scale bit in page 5 byte 3.
                    data[5][3].ClearBit(i);
                    if (i != 7)
                    {
                        data[4][i + 9] = (byte)(this.Tracks[i].VanishDelay / 10);
                    }
                    
                    // The vanish delay of track 8 is stored in page 5 byte 1 rather than page 4,
                    // mirroring the read.
                    if (i == 7)
                    {
                        data[5][1] = (byte)(this.Tracks[i].VanishDelay / 10);
                    }
                }
                else if (this.Tracks[i].VanishDelay < 40)
                {
                    // A vanish delay below 40 becomes byte 4 at the fine scale, which reads back
                    // as 40.
                    data[5][3].ClearBit(i);

                    if (i != 7)
                    {
                        data[4][i + 9] = 4;
                    }

                    if (i == 7)
                    {
                        data[5][1] = 4;
                    }
                }
                else if (this.Tracks[i].VanishDelay > 2550)
                {
                    // For example, 3456 is stored as 34 with the scale bit set and reads back as
                    // 3400.
                    data[5][3].SetBit(i);

                    if (i != 7)
                    {
                        data[4][i + 9] = (byte)(this.Tracks[i].VanishDelay / 100);
                    }

                    if (i == 7)
                    {
                        data[5][1] = (byte)(this.Tracks[i].VanishDelay / 100);
                    }
                }
                else
                {
                    throw new Exception("VanishDelay was beyond limits");
                }
            }

            data[5][14].ToggleBit(0, this.SkipAcousticsCopy);
            // Labels go back into the same half-page pairs that Translate(rawData) reads them
            // from.
            StandardLabelTranslator.TranslateCopy(this.Header, 16, 1, data[NumConfigurationHalfPages], data[NumConfigurationHalfPages + 1]);
            for (var i = 0; i < 8; i++)
            {
                StandardLabelTranslator.TranslateCopy(this.Tracks[i].Header, 16, 1, data[NumConfigurationHalfPages + (i + 1) * 2], data[NumConfigurationHalfPages + (i + 1) * 2 + 1]);
            }

            return data;
        }

        #endregion // Implementation of ConfigurationObject

        #endregion // Instance Methods
    }
}
