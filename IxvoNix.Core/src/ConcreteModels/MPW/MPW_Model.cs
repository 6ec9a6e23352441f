/*
 * Models an eight-track module and maps its track settings to and from a list of raw byte pages.
 * Initialize must run first to create the tracks, and the order of that list gives each track its
 * bit index i in the shared bytes. The reading Translate fills the tracks from pages 3 to 6 and
 * from the label pages that follow NumConfigurationHalfPages. The writing Translate starts from a
 * deep copy of Basis and writes the same positions back, so any bytes it does not touch keep their
 * values from Basis.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MPW
{
    /// <summary>
    /// Concrete model of the MPW module
    /// </summary>
    public class MPW_Model : ConfigurationObject, IHasTracks
    {
        #region Members

        // List of module tracks
        private List<Track> tracks;

        /// <summary>
        /// Stored as bit 0 of page 6 byte 14.
        /// </summary>
        private bool skipAcousticsCopy;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a tracks list.
        /// </summary>
        /// <value>
        /// The tracks.
        /// </value>
        [Parameterizable]
        public List<Track> Tracks
        {
            get { return tracks; }
            set { SetProperty(ref tracks, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to skip acoustics copying
        /// </summary>
        /// <value>
        ///   <c>true</c> if to skip acoustics copying; otherwise, <c>false</c>.
        /// </value>
        [Parameter(false, true)]
        public bool SkipAcousticsCopy
        {
            get { return skipAcousticsCopy; }
            set { SetProperty(ref skipAcousticsCopy, value); }
        }

        #endregion

        [JsonConstructor]
        private MPW_Model() { }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="_header"></param>
        /// <param name="_ID"></param>
        /// <param name="_parent"></param>
        public MPW_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {

        }

        /// <summary>
        /// Creates two power tracks and six measurement tracks with addresses 1 to 8, and marks the
        /// last one as not configurable. Calling it again replaces any existing tracks.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Tracks = new List<Track>()
                        {
                            new PowerTrack(this, "Zasilanie 1", 1),
                            new PowerTrack(this, "Zasilanie 2", 2),
                            new MeasurementTrack(this, "Piny 5-6", 3),
                            new MeasurementTrack(this, "Piny 7-8", 4),
                            new MeasurementTrack(this, "Piny 9-10", 5),
                            new MeasurementTrack(this, "Piny 11-12", 6),
                            new MeasurementTrack(this, "Piny 13-14", 7),
                            new MeasurementTrack(this, "Piny 15-16", 8) {  IsConfigurable = false }
                        };
        }

        /// <summary>
        /// Returns a new list on each call, with the tracks viewed as TrackBase for IHasTracks
        /// callers.
        /// </summary>
        public List<TrackBase> GetTracks()
        {
            return Tracks.Cast<TrackBase>().ToList();
        }

        public override object Clone()
        {
            return (MPW_Model)base.Clone();
        }

        /// <summary>
        /// The base translation runs first. This method then reads per-track bits, where bit i of
        /// each byte belongs to Tracks[i].
        /// </summary>
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            // Translate acoustics
            byte[] acousticsSignals = rawData[3].Skip(2).Take(14).Concat(rawData[4].Skip(1).Take(2)).ToArray();

            for (int i = 0; i < Tracks.Count; i++)
            {
                // Voltage input
                Tracks[i].VoltageInputType = (EXCITEMENT_TYPE)Convert.ToInt32(BitUtils.IsBitSet(rawData[3][1], i));

                // Acoustic signals come from page 3 bytes 2 to 15 followed by page 4 bytes 1 and
                // 2. Signal j lands in matrix cell [j / 4, j % 4], so j = 14 comes from page 4
                // byte 1 and goes to cell [3, 2].
                for (int j = 0; j < 16; j++)
                {
                    Tracks[i].Acoustics[j / 4, j % 4].Prop = BitUtils.IsBitSet(acousticsSignals[j], i);
                }

                Tracks[i].OpticalSignalSlow = BitUtils.IsBitSet(rawData[4][3], i);
                Tracks[i].DuplicationSustain = BitUtils.IsBitSet(rawData[4][4], i);
                Tracks[i].DuplicationDelete = BitUtils.IsBitSet(rawData[4][5], i);
                Tracks[i].OpticalSignalFast = BitUtils.IsBitSet(rawData[4][15], i);
                Tracks[i].InputVoltage = BitUtils.IsBitSet(rawData[4][6], i) ? INPUT_VOLTAGE.AC : INPUT_VOLTAGE.DC;

                // Raw values above FUNCTION_6 fall back to DEFAULT instead of being cast.
                if (rawData[4][7 + i] <= (byte)ACTION_TYPE.FUNCTION_6)
                    Tracks[i].ActionType = (ACTION_TYPE)rawData[4][7 + i];
                else
                    Tracks[i].ActionType = ACTION_TYPE.DEFAULT;

                Tracks[i].AutoDeleteAfterVanish = BitUtils.IsBitSet(rawData[6][4], i);
                // Delays are stored as a byte scaled by 10, or by 100 when the track's range bit
                // in page 6 is set: a byte of 25 gives 250 with the bit clear and 2500 with it
                // set.
                Tracks[i].ExcitementDelay = rawData[5][i + 1] * (BitUtils.IsBitSet(rawData[6][2], i) ? 100 : 10);
                Tracks[i].VanishDelay = rawData[5][i + 9] * (BitUtils.IsBitSet(rawData[6][3], i) ? 100 : 10);

                // Track index 7 keeps its vanish byte in page 6 byte 1, so the value read just
                // above is overwritten.
                if(i == 7)
                Tracks[i].VanishDelay = rawData[6][1] * (BitUtils.IsBitSet(rawData[6][3], i) ? 100 : 10);
            }

            SkipAcousticsCopy = BitUtils.IsBitSet(rawData[6][14], 0);

            // Translate module's label                               

            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1], 16, 1);

            // Translate each track label
            for (int i = 0; i < Tracks.Count; i++)
            {
                // With N as NumConfigurationHalfPages, the module label uses pages N and N + 1,
                // and track i uses the pair starting at N + 2(i + 1). Track 0 reads N + 2 and N +
                // 3, and track 7 reads N + 16 and N + 17.
                Tracks[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + (i + 1) * 2],
                    rawData[NumConfigurationHalfPages + (i + 1) * 2 + 1], 16, 1);
            }
        }

        /// <summary>
        /// Mirrors the reader; working on a deep copy leaves Basis itself unchanged.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> output = Cloner.DeepClone(Basis);

            for (int i = 0; i < Tracks.Count; i++)
            {
                // Any nonzero VoltageInputType value sets the bit.
                BitUtils.ToggleBit(ref output[3][1], i, Convert.ToBoolean((int)Tracks[i].VoltageInputType));

                for (int j = 0; j < 14; j++)
                {
                    BitUtils.ToggleBit(ref output[3][j + 2], i, Tracks[i].Acoustics[j / 4, j % 4].Prop);
                }

                // Cells [3, 2] and [3, 3] go to page 4 bytes 1 and 2, matching how the reader
                // splits the sixteen signals.
                BitUtils.ToggleBit(ref output[4][1], i, Tracks[i].Acoustics[3, 2].Prop);
                BitUtils.ToggleBit(ref output[4][2], i, Tracks[i].Acoustics[3, 3].Prop);

                
                BitUtils.ToggleBit(ref output[4][3], i, Tracks[i].OpticalSignalSlow);
                BitUtils.ToggleBit(ref output[4][4], i, Tracks[i].DuplicationSustain);
                BitUtils.ToggleBit(ref output[4][5], i, Tracks[i].DuplicationDelete);
                BitUtils.ToggleBit(ref output[4][15], i, Tracks[i].OpticalSignalFast);
                // Any value other than DC sets the bit, which the reader turns back into AC.
                BitUtils.ToggleBit(ref output[4][6], i, Tracks[i].InputVoltage != INPUT_VOLTAGE.DC);                

                // Written as the raw enum value, without the range check the reader applies.
                output[4][7 + i] = (byte)Tracks[i].ActionType;

                BitUtils.ToggleBit(ref output[6][4], i, Tracks[i].AutoDeleteAfterVanish);

                // Encodes the delay into one byte. Values from 40 to 2550 are divided by 10 with
                // the range bit clear, so 255 becomes 25 and reads back as 250. Values below 40
                // store 4, which reads back as 40. Values above 2550 are divided by 100 with the
                // range bit set, so 3000 becomes 30. Results above 255 wrap in the byte cast, as
                // happens from 25600 upward.
                if (Tracks[i].ExcitementDelay <= 2550 && Tracks[i].ExcitementDelay >= 40)
                {
                    BitUtils.ClearBit(ref output[6][2], i);                    
                    output[5][i + 1] = (byte)(Tracks[i].ExcitementDelay / 10);
                }
                else if (Tracks[i].ExcitementDelay < 40)
                {
                    BitUtils.ClearBit(ref output[6][2], i);                    
                    output[5][i + 1] = 4;
                }
                else if (Tracks[i].ExcitementDelay > 2550)
                {
                    BitUtils.SetBit(ref output[6][2], i);
                    output[5][i + 1] = (byte)(Tracks[i].ExcitementDelay / 100);
                }
                else
                {
                    throw new Exception("ExcitementDelay delay was beyond limits");
                }

                // Uses the same encoding as the excitement delay, except that track index 7 writes
                // its byte to page 6 byte 1 rather than to page 5.
                if (Tracks[i].VanishDelay <= 2550 && Tracks[i].VanishDelay >= 40)
                {
                    BitUtils.ClearBit(ref output[6][3], i);

                    if (i != 7)
                    {
                        output[5][i + 9] = (byte)(Tracks[i].VanishDelay / 10);
                    }

                    if(i == 7)
                    {
                        output[6][1] = (byte)(Tracks[i].VanishDelay / 10);
                    }
                }
                else if (Tracks[i].VanishDelay < 40)
                {
                    BitUtils.ClearBit(ref output[6][3], i);

                    if(i != 7)
                    {
                        output[5][i + 9] = 04;
                    }

                    if (i == 7)
                    {
                        output[6][1] = 04;
                    }
                }
                else if (Tracks[i].VanishDelay > 2550)
                {
                    BitUtils.SetBit(ref output[6][3], i);

                    if(i != 7)
                    {
                        output[5][i + 9] = (byte)(Tracks[i].VanishDelay / 100);
                    }

                    if (i == 7)
                    {
                        output[6][1] = (byte)(Tracks[i].VanishDelay / 100);
                    }
                }
                else
                {
                    throw new Exception("VanishDelay was beyond limits");
                }
            }

            BitUtils.ToggleBit(ref output[6][14], 0, SkipAcousticsCopy);
                        
            // Translate module's label          
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, new byte[][] { output[NumConfigurationHalfPages], output[NumConfigurationHalfPages + 1] });

            // Translate track's label
            for (int i = 0; i < Tracks.Count; i++)
            {
                // Writes each track label into the same page pair the reader takes it from.
                StandardLabelTranslator.TranslateCopy(Tracks[i].Header, 16, 1, 
                    new byte[][] { output[NumConfigurationHalfPages + (i + 1) * 2], 
                    output[NumConfigurationHalfPages + (i + 1) * 2 + 1] });
            }

            return output;
        }

        /// <summary>
        /// Returns the Address inherited from the base.
        /// </summary>
        public int GetAddress()
        {
            return this.Address;
        }
    }
}
