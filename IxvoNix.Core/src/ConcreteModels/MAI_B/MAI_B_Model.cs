/*
 * Models a device configuration with eight pin-pair tracks and up to 37 tap ranges, and converts
 * it to and from a list of raw byte rows. Both Translate methods assume Tracks holds eight entries
 * and Ranges is not null, as Initialize leaves them. Translate(rawData) decodes per-track
 * parameters, units, ranges, symmetry bits, the tap-range table and text labels from fixed row and
 * byte positions. Translate() starts from Basis and writes the same positions back, so bytes it
 * does not set keep their Basis values. Only indices 1 to 15 of the rows addressed directly are
 * used, so some two-byte values span two rows.
 */
using Common.Library;
using Common.Library.Attributes;
using Common.Library.Logging;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MAI_B
{
    public class MAI_B_Model : ConfigurationObject, IHasTracks, IHasTapRangeDecoderConfiguration, INotifyPropertyChanged
    {
        public List<Track> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        /// <summary>
        /// Numeracja od 1. wartość 0 będzie oznaczała brak pomiaru
        /// </summary>
        public byte TapCurrentMeasurementTrackId
        {
            get => tapCurrentMeasurementTrackId;
            set => SetProperty(ref tapCurrentMeasurementTrackId, value);
        }

        public SafeObservableCollection<TapRangeConfiguration> Ranges { get; private set; }

        private List<Track> tracks;
        private byte tapCurrentMeasurementTrackId;
        /// <summary>
        /// The 37 two-byte lower bounds take 74 bytes, fitting the 75-byte lower half of the range
        /// buffer (five rows of 15 bytes); the upper half starts at offset 75.
        /// </summary>
        private const int MaxNumberOfTapRangesConfiguration = 37;

        [JsonConstructor]
        private MAI_B_Model() : base()
        {
        }

        public MAI_B_Model(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            int numberOfTracks = 8;

            Tracks = new List<Track>();
            
            // i runs 1, 3, ..., 15, so each track names a pin pair and gets id i / 2 + 1: 1 gives
            // 1, 3 gives 2, 15 gives 8.
            for (int i = 1; i <= numberOfTracks * 2; i += 2)
            {
                Tracks.Add(new Track(this, $"Piny {i}-{i + 1}", (byte) (i / 2+1)));
            }

            Ranges = new SafeObservableCollection<TapRangeConfiguration>();
        }

        public List<TrackBase> GetTracks()
        {
            return new List<TrackBase>();
        }

        public override object Clone()
        {
            return (MAI_B_Model)base.Clone();
        }

        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            // Covers tracks 0 to 6 only; track 7 is handled after the loop because its bytes wrap
            // into the next row.
            for (int i = 0; i < Tracks.Count - 1; i++)
            {
                // Values are stored big-endian, with the high byte at i*2+1 and the low byte at
                // i*2+2; the array is reversed because BitConverter reads in machine order, which
                // yields the right value on a little-endian machine. Example: i = 2 reads the high
                // byte from index 5 and the low byte from index 6.
                Tracks[i].BCalibration = BitConverter.ToUInt16(new byte[] { rawData[2][i * 2 + 2], rawData[2][i * 2 + 1] }, 0);
                Tracks[i].ACalibration = BitConverter.ToUInt16(new byte[] { rawData[4][i * 2 + 2], rawData[4][i * 2 + 1] }, 0);
                Tracks[i].BParameter = BitConverter.ToUInt16(new byte[] { rawData[12][i * 2 + 2], rawData[12][i * 2 + 1] }, 0);
                Tracks[i].AParameter = BitConverter.ToUInt16(new byte[] { rawData[10][i * 2 + 2], rawData[10][i * 2 + 1] }, 0);
                Tracks[i].Ratio = BitConverter.ToUInt16(new byte[] { rawData[8][i * 2 + 2], rawData[8][i * 2 + 1] }, 0);
                // Units sit at row 6 indices 9 to 15 and ranges at row 7 indices 2 to 8; symmetry
                // is bit i of row 7 index 10.
                Tracks[i].Unit = (Track.Units)rawData[6][9 + i];
                Tracks[i].Range = (Track.Ranges)rawData[7][2 + i];
                Tracks[i].Symmetry = BitUtils.IsBitSet(rawData[7][10], i);
            }

            // The high byte of track 7 is index 15 of one row and its low byte is index 1 of the
            // following row; its unit and range sit in row 7 at indices 1 and 9.
            Tracks[7].BCalibration = BitConverter.ToUInt16(new byte[] { rawData[3][1], rawData[2][15] }, 0);
            Tracks[7].ACalibration = BitConverter.ToUInt16(new byte[] { rawData[5][1], rawData[4][15] }, 0);
            Tracks[7].BParameter = BitConverter.ToUInt16(new byte[] { rawData[13][1], rawData[12][15] }, 0);
            Tracks[7].AParameter = BitConverter.ToUInt16(new byte[] { rawData[11][1], rawData[10][15] }, 0);
            Tracks[7].Ratio = BitConverter.ToUInt16(new byte[] { rawData[9][1], rawData[8][15] }, 0);
            Tracks[7].Unit = (Track.Units)rawData[7][1];
            Tracks[7].Range = (Track.Ranges)rawData[7][9];
            Tracks[7].Symmetry = BitUtils.IsBitSet(rawData[7][10], 7);

            //TapRanges

            Ranges.Clear();

            // Adds one to the stored zero-based value; the byte cast wraps a raw 0xFF to 0.
            TapCurrentMeasurementTrackId = (byte)(rawData[25][14] + 1);

            byte[] rangesRaw = new byte[150];

            for (int i = 0; i < 5; i++)
            {
                // Indices 1 to 15 of rows 20 to 24 fill buffer bytes 0 to 74 (lower bounds), and
                // those of rows 26 to 30 fill bytes 75 to 149 (upper bounds).
                Array.Copy(rawData[20 + i], 1, rangesRaw, 15 * i, 15);
                Array.Copy(rawData[26 + i], 1, rangesRaw, 74 + 15 * i + 1, 15);
            }

            for (int i = 0; i < MaxNumberOfTapRangesConfiguration; i++)
            {
                // Slot i has its lower bound little-endian at 2i and its upper bound at 75 + 2i.
                // Example: for i = 7 the lower bound uses bytes 14 and 15, taken from row 20 index
                // 15 and row 21 index 1.
                ushort rangeLower = Translator.ToUInt16(rangesRaw, 2 * i, Endianness.Little);

                ushort rangeUpper = Translator.ToUInt16(rangesRaw, 74 + 2 * i + 1, Endianness.Little);

                // Equal bounds mark an empty slot, such as the 0xFFFF pair Translate() writes for
                // unused Ids, so a range saved with equal bounds is not read back. Id is the slot
                // position plus one, and Name stays unset.
                if (rangeLower != rangeUpper)
                {
                    Ranges.Add(new TapRangeConfiguration { Id = (i + 1), RangeLower = rangeLower, RangeUpper= rangeUpper });
                }
            }



            // Labels follow the configuration half-pages in pairs of rows: the header uses rows N
            // and N+1, and track i uses N+2(i+1) and the next row, so track 0 uses N+2 and N+3 and
            // track 7 uses N+16 and N+17.
            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages+1], 16, 1);

            for (int i = 0; i < 8; i++)
            {
                Tracks[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + (i + 1) * 2], rawData[NumConfigurationHalfPages + (i + 1) * 2 + 1], 16, 1);
            }
        }

        public override List<byte[]> Translate()
        {
            // Every byte that is not set below keeps its value from Basis.
            List<byte[]> rawData = Cloner.DeepClone(Basis);

            for (int i = 0; i < Tracks.Count - 1; i++)
            {
                if (Parent != null)
                {
                    try
                    {
                        if (Parent is MLGBase parent)
                        {
                            // Bit 1 of the parent's DeviceBindingType is passed as the value for
                            // bit i of row 1 index 1; with the call after the loop, all eight bits
                            // get the same input. Exceptions here are logged and encoding goes on.
                            BitUtils.ToggleBit(ref rawData[1][1], i, BitUtils.IsBitSet((byte)parent.DeviceBindingType, 1));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Get.Error(e.Message);
                    }
                }
                // Uses the same big-endian layout as decoding. Only parameters, ratio, unit, range
                // and symmetry are written; the calibration bytes in rows 2 to 5 stay as they are
                // in Basis.
                rawData[12][i * 2 + 1] = Convert.ToByte((Tracks[i].BParameter >> 8) & 0xFF );
                rawData[12][i * 2 + 2] = Convert.ToByte((Tracks[i].BParameter >> 0) & 0xFF);
                rawData[10][i * 2 + 1] = Convert.ToByte((Tracks[i].AParameter >> 8) & 0xFF);
                rawData[10][i * 2 + 2] = Convert.ToByte((Tracks[i].AParameter >> 0) & 0xFF);
                rawData[8][i * 2 + 1] = Convert.ToByte((Tracks[i].Ratio >> 8) & 0xFF);
                rawData[8][i * 2 + 2] = Convert.ToByte((Tracks[i].Ratio >> 0) & 0xFF);
                rawData[6][9 + i] = (byte)Tracks[i].Unit;

                rawData[7][2 + i] = (byte)Tracks[i].Range;

                BitUtils.ToggleBit(ref rawData[7][10], i, Tracks[i].Symmetry);
            }

            if (Parent is MLGBase lastParent)
            {
                BitUtils.ToggleBit(ref rawData[1][1], 7, BitUtils.IsBitSet((byte)lastParent.DeviceBindingType, 1));
            }

            // Track 7 is split as in decoding: the high byte goes to index 15 of rows 12, 10 and
            // 8, and the low byte to index 1 of rows 13, 11 and 9.
            rawData[12][15]  = Convert.ToByte((Tracks[7].BParameter >> 8) & 0xFF);
            rawData[13][1] = Convert.ToByte((Tracks[7].BParameter >> 0) & 0xFF);
            rawData[10][15] = Convert.ToByte((Tracks[7].AParameter >> 8) & 0xFF);
            rawData[11][1] = Convert.ToByte((Tracks[7].AParameter >> 0) & 0xFF);
            rawData[8][15] = Convert.ToByte((Tracks[7].Ratio >> 8) & 0xFF);
            rawData[9][1] = Convert.ToByte((Tracks[7].Ratio >> 0) & 0xFF);
            rawData[7][1] = (byte)Tracks[7].Unit;

            rawData[7][9] = (byte)Tracks[7].Range;

            BitUtils.ToggleBit(ref rawData[7][10], 7, Tracks[7].Symmetry);

            //TapRanges

            byte[] rangesRaw = new byte[150];

            // Filling with 0xFF makes each unused slot read back with equal bounds, which decoding
            // treats as empty.
            for (int i = 0; i < rangesRaw.Length; i++)
            {
                rangesRaw[i] = 0xFF;
            }


            // DistinctBy keeps the first entry for each Id, and Ids outside 1 to 37 are skipped.
            // Example: Id 3 writes its lower bound to bytes 4 and 5 and its upper bound to bytes
            // 79 and 80.
            foreach (var r in Ranges.DistinctBy(x => x.Id))
            {
                if(r.Id> 0 && r.Id <= MaxNumberOfTapRangesConfiguration)
                {
                    Translator.InsertUInt16(r.RangeLower, rangesRaw, (2 * ((int)r.Id - 1)), Endianness.Little);
                    Translator.InsertUInt16(r.RangeUpper, rangesRaw, 74 + 2 * (r.Id- 1) + 1, Endianness.Little);
                }
                
            }

            // Reverses the decoding copy, putting bytes 0 to 74 and 75 to 149 back at indices 1 to
            // 15 of rows 20 to 24 and 26 to 30.
            for (int i = 0; i < 5; i++)
            {
                Array.Copy(rangesRaw, 15 * i, rawData[20 + i], 1, 15);
                Array.Copy(rangesRaw, 74 + 15 * i + 1, rawData[26 + i], 1, 15);
            }

            // Stores the id minus one; in an unchecked context 0 becomes 0xFF, which decodes back
            // to 0.
            rawData[25][14] = (byte)(TapCurrentMeasurementTrackId - 1);


            rawData[25][15] = (byte)(Ranges.Count);

            

            // Labels go to the same row pairs that Translate(rawData) reads them from.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages +1]);
            
            for (int i = 0; i < 8; i++)
            {
                StandardLabelTranslator.TranslateCopy(Tracks[i].Header, 16, 1, rawData[NumConfigurationHalfPages + (i + 1) * 2], rawData[NumConfigurationHalfPages + (i + 1) * 2 + 1]);
            }

            return rawData;
        }

        public int GetAddress()
        {
            return Address;
        }


    }
}
