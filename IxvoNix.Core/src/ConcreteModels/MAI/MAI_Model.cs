/*
 * Converts an eight-track input module's settings between track objects and a list of device byte
 * pages. Initialize builds the eight tracks, and Translate(rawData) fills them from the pages;
 * both need Tracks to hold eight entries before use. Most per-track flags share bytes, with track
 * i owning bit i of each byte. Translate() starts from a deep copy of Basis, encodes the same
 * fields into the same positions, and returns the copy. The module label and the eight track
 * labels follow the configuration pages, two pages per label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Newtonsoft.Json;
using Common.Library.Logging;
using IxvoNix.Core.ConcreteModels.MLG;
using ClosedXML.Excel;
using IxvoNix.Core.ConcreteModels.Enums;
using Common.Library.Attributes;
using IxvoNix.Core.ConcreteModels.Common;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MAI
{
    /// <summary>
    /// Configuration of an eight-track input module: per-track excitation, acoustics, delays,
    /// signalling and labels.
    /// </summary>
    public class MAI_Model : ConfigurationObject, IHasTracks
    {
        /// <summary>
        /// Przypisanie ścieżki
        /// </summary>
        [Parameterizable]
        public List<Track> Tracks
        {
            get => tracks;
            set => SetProperty(ref tracks, value);
        }

        /// <summary>
        /// Stored in bit 0 of page 5 byte 14, and read and written by the two Translate methods.
        /// </summary>
        [global::Common.Library.Attributes.Parameter(false, true)]
        public bool SkipAcousticsCopy
        {
            get => skipAcousticsCopy;
            set => SetProperty(ref skipAcousticsCopy, value);
        }

        private List<Track> tracks;
        private bool skipAcousticsCopy;

        /// <summary>
        /// Builds no Tracks list, so Tracks holds only what deserialization assigns.
        /// </summary>
        [JsonConstructor]
        private MAI_Model() : base()
        {

        }

        public MAI_Model(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // Fixed at eight because both Translate methods index tracks 0 to 7 directly and pack
            // one bit per track into single bytes.
            int numberOfTracks = 8;

            Tracks = new List<Track>();

            // i takes the values 1, 3, ..., 15. For example, i = 5 gives the label "Piny 5-6" and
            // address 5 / 2 + 1 = 3, so the addresses run from 1 to 8.
            for (int i = 1; i <= numberOfTracks * 2; i += 2)
            {
                Tracks.Add(new Track(this, $"Piny {i}-{i + 1}", (byte)(i / 2 + 1)));
            }
        }

        public List<TrackBase> GetTracks()
        {
            // The list is new, but it holds the same Track objects, so changes made through it
            // reach this model.
            return Tracks.Cast<TrackBase>().ToList();
        }
    
        public override object Clone()
        {
            return (MAI_Model)base.Clone();
        }

        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            // 16 acoustics bytes: page 2 bytes 2 to 15 followed by page 3 bytes 1 and 2. Bit i of
            // each byte belongs to track i.
            var rawAcousticsData = rawData[2].Skip(2).Take(14).Concat(rawData[3].Skip(1).Take(2)).ToArray();

            for (int i = 0; i < 8; i++)
            {
                // A set bit i in page 2 byte 1 means LOW excitation for track i, and a clear bit
                // means HIGH.
                Tracks[i].VoltageInputType = BitUtils.IsBitSet(rawData[2][1], i) ? EXCITEMENT_TYPE.LOW : EXCITEMENT_TYPE.HIGH;

                for (int j = 0; j < 16; j++)
                {
                    // Byte j maps to matrix cell [j / 4, j % 4]. For example, j = 14 gives [3, 2].
                    Tracks[i].Acoustics[j / 4, j % 4].Prop = BitUtils.IsBitSet(rawAcousticsData[j], i);
                }

                Tracks[i].OpticalSignalSlow = BitUtils.IsBitSet(rawData[3][3], i);
                Tracks[i].DuplicationSustain = BitUtils.IsBitSet(rawData[3][4], i);
                Tracks[i].DuplicationDelete = BitUtils.IsBitSet(rawData[3][5], i);
                Tracks[i].OpticalSignalFast = BitUtils.IsBitSet(rawData[3][15], i);
                Tracks[i].InputVoltage = BitUtils.IsBitSet(rawData[3][6], i) ? INPUT_VOLTAGE.AC : INPUT_VOLTAGE.DC;
                // One whole byte per track, at page 3 bytes 7 to 14. Because of that, the fast
                // optical signal bits sit in byte 15.
                Tracks[i].ActionType = (ACTION_TYPE) rawData[3][7 + i];
                Tracks[i].AutoDeleteAfterVanish = BitUtils.IsBitSet(rawData[5][4], i);

                // The stored byte is a count, and a per-track bit selects units of 100 or 10. For
                // example, 25 with the bit set gives 2500.
                Tracks[i].ExcitementDelay = rawData[4][i+1] * (BitUtils.IsBitSet(rawData[5][2], i)?100:10);
                Tracks[i].VanishDelay = rawData[4][i+9] * (BitUtils.IsBitSet(rawData[5][3], i) ? 100 : 10);

                // Page 4 holds only bytes up to 15, so the vanish delay for track 7 lives in page
                // 5 byte 1.
                if (i == 7)
                {
                    Tracks[i].VanishDelay = rawData[5][1] * (BitUtils.IsBitSet(rawData[5][3], i) ? 100 : 10);
                }
            }

            // Only tracks 3 and 7 carry phase rotation: two bits each, in bits 0-1 and bits 2-3.
            Tracks[3].ControlPhasesRotation = (ROTATION_CONTROL_TYPE) (rawData[5][13] & 0x03);
            // For example, a byte of 0x09 gives track 3 the value 1 and track 7 the value 2.
            Tracks[7].ControlPhasesRotation = (ROTATION_CONTROL_TYPE) ((rawData[5][13] & 0x0C) >> 2);
            
            SkipAcousticsCopy = BitUtils.IsBitSet(rawData[5][14], 0);
            
            // Track i's label uses pages NumConfigurationHalfPages + 2(i + 1) and the next one.
            // Track 0 starts two pages after the module label, and track 7 starts sixteen pages
            // after it.
            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages+1], 16, 1);

            for (int i = 0; i < 8; i++)
            {
                Tracks[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + (i + 1) * 2], rawData[NumConfigurationHalfPages + (i + 1) * 2 + 1], 16, 1);
            }
        }

        public override List<byte[]> Translate()
        {
            // The copy keeps bytes that this model does not manage and leaves Basis unchanged.
            List<byte[]> rawData = Cloner.DeepClone(Basis);

            for (int i = 0; i < 8; i++)
            {
                if (Parent != null)
                {
                    try
                    {
                        // Bit 1 of the parent's DeviceBindingType is copied into bit i of page 1
                        // byte 1, so all eight bits receive the same value. An exception is
                        // logged, and the loop goes on.
                        if (Parent is MLGBase parent)
                        {
                            BitUtils.ToggleBit(ref rawData[1][1], i, BitUtils.IsBitSet((byte)parent.DeviceBindingType, 1));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Get.Error(e.Message);
                    }
                }

                // Mirrors the read side: LOW sets the bit.
                BitUtils.ToggleBit(ref rawData[2][1], i, Tracks[i].VoltageInputType == EXCITEMENT_TYPE.LOW);

                // Only the first 14 acoustics cells fit in page 2. Cells [3, 2] and [3, 3] go to
                // page 3 bytes 1 and 2.
                for (int j = 0; j < 14; j++)
                {
                    BitUtils.ToggleBit(ref rawData[2][j + 2], i, Tracks[i].Acoustics[j / 4, j % 4].Prop);
                }


                BitUtils.ToggleBit(ref rawData[3][1], i, Tracks[i].Acoustics[3, 2].Prop);
                BitUtils.ToggleBit(ref rawData[3][2], i, Tracks[i].Acoustics[3, 3].Prop);
                BitUtils.ToggleBit(ref rawData[3][3], i, Tracks[i].OpticalSignalSlow);
                BitUtils.ToggleBit(ref rawData[3][4], i, Tracks[i].DuplicationSustain);
                BitUtils.ToggleBit(ref rawData[3][5], i, Tracks[i].DuplicationDelete);
                BitUtils.ToggleBit(ref rawData[3][15], i, Tracks[i].OpticalSignalFast);
                BitUtils.ToggleBit(ref rawData[3][6], i, Tracks[i].InputVoltage == INPUT_VOLTAGE.AC);
                // The enum value is written as a single byte per track, at page 3 bytes 7 to 14.
                rawData[3][7 + i] = (byte)Tracks[i].ActionType;
                BitUtils.ToggleBit(ref rawData[5][4], i, Tracks[i].AutoDeleteAfterVanish);

                // Values from 40 to 2550 are stored in steps of 10. Values below 40 are raised to
                // 40. Values above 2550 use steps of 100, so 2600 becomes byte 26.
                if (Tracks[i].ExcitementDelay >= 40 && Tracks[i].ExcitementDelay <= 2550)
                {
                    BitUtils.ClearBit(ref rawData[5][2], i);
                    rawData[4][i+1] = (byte)(Tracks[i].ExcitementDelay / 10);
                }
                else if (Tracks[i].ExcitementDelay < 40)
                {
                    BitUtils.ClearBit(ref rawData[5][2], i);
                    // Stored as 4, which reads back as 40 because the units bit is clear.
                    rawData[4][i + 1] = 4;
                }
                else if (Tracks[i].ExcitementDelay > 2550)
                {
                    BitUtils.SetBit(ref rawData[5][2], i);
                    // Also truncates. For example, 2649 becomes 26 and reads back as 2600.
                    rawData[4][i + 1] = (byte)(Tracks[i].ExcitementDelay / 100);
                }
                else
                {
                    // Unreachable, because the three branches cover every int.
                    throw new Exception("ExcitementDelay delay was beyond limits");
                }

                // Uses the same three ranges as the excitation delay, with the units bit in page 5
                // byte 3. Track 7 is written to page 5 byte 1 to match where Translate(rawData)
                // reads it.
                if (Tracks[i].VanishDelay >= 40 && Tracks[i].VanishDelay <= 2550)
                {
                    BitUtils.ClearBit(ref rawData[5][3], i); 
                    if (i != 7)
                    {
                        rawData[4][i + 9] = (byte)(Tracks[i].VanishDelay / 10);
                    }

                    if (i == 7)
                    {
                        rawData[5][1] = (byte)(Tracks[i].VanishDelay / 10);
                    }

                   
                }
                else if (Tracks[i].VanishDelay < 40)
                {
                    BitUtils.ClearBit(ref rawData[5][3], i);
                    if (i != 7)
                    {
                        rawData[4][i + 9] = 4;
                    }

                    if (i == 7)
                    {
                        rawData[5][1] = 4;
                    }
                }
                else if (Tracks[i].VanishDelay > 2550)
                {
                    BitUtils.SetBit(ref rawData[5][3], i);
                    if (i != 7)
                    {
                        rawData[4][i + 9] = (byte)(Tracks[i].VanishDelay / 100);
                    }

                    if (i == 7)
                    {
                        rawData[5][1] = (byte)(Tracks[i].VanishDelay / 100);
                    }
                }
                else
                {
                    throw new Exception("VanishDelay was beyond limits");
                }
            }

          

            // Cleared before OR-ing so that old rotation bits from Basis do not leak into the new
            // value.
            rawData[5][13] = 0;
            // Track 3 fills bits 0-1, and track 7 is shifted into bits 2-3. For example, values 1
            // and 2 give 0x01 | 0x08 = 0x09.
            rawData[5][13] |= (byte)Tracks[3].ControlPhasesRotation;
            rawData[5][13] |= (byte)((byte)Tracks[7].ControlPhasesRotation << 2);


            // Only bit 0 is written, so the other bits of page 5 byte 14 keep their values from
            // Basis.
            BitUtils.ToggleBit(ref rawData[5][14], 0, SkipAcousticsCopy);


            // Uses the same page pairs and arguments as the label reads in Translate(rawData), so
            // a label written here reads back in the same place.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1]);

            for (int i = 0; i < 8; i++)
            {
                StandardLabelTranslator.TranslateCopy(Tracks[i].Header, 16, 1, rawData[NumConfigurationHalfPages + (i + 1) * 2], rawData[NumConfigurationHalfPages + (i + 1) * 2 + 1]);
            }

            return rawData;
        }

        public int GetAddress()
        {
            // Address comes from the base class and is returned unchanged.
            return Address;
        }
    }
}
