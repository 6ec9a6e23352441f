/*
 * Models an eight-track NAD module and converts it to and from a list of half-page byte arrays.
 * Translate() deep-clones the downloaded Basis and overwrites fixed bytes in it: per-track 16-bit
 * words in half-pages 0–10, module setpoints in half-page 13, the parent's serial number in
 * half-page 14, and text labels from NumConfigurationHalfPages on. Bytes it does not touch keep
 * their downloaded values. Translate(raw) reads the same offsets back into Tracks and the
 * setpoints. Both directions expect the eight tracks and two field headers created by the public
 * constructor, because the label loops index them directly.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MAI.Concrete.NAD
{
    public class NAD_Model : ConfigurationObject, IHasTracks
    {
        private System.Collections.Generic.List<Track> tracks;

        private ushort voltageSetpoint;

        private ushort phaseAngleSetpoint;

        private ushort frequencySetpoint;

        /// <summary>
        /// Starts at 230 for a new model; it and secondaryVoltage are written to or read from the
        /// bytes only when the parent is an ATS9_MLG.
        /// </summary>
        private ushort primaryVoltage = 230;

        private ushort secondaryVoltage;

        private string version = System.String.Empty;

        /// <summary>
        /// Holds two labels, each encoded into its own pair of label half-pages after the track
        /// labels.
        /// </summary>
        private SafeObservableCollection<System.String> fieldsHeaders;

        public System.Collections.Generic.List<IxvoNix.Core.ConcreteModels.MAI.Concrete.NAD.Track> Tracks
        {
            get
            {
                return tracks;
            }

            set
            {
                SetProperty(ref tracks, value, "Tracks");
            }
        }

        public ushort VoltageSetpoint
        {
            get
            {
                return voltageSetpoint;
            }

            set
            {
                SetProperty(ref voltageSetpoint, value, "VoltageSetpoint");
            }
        }

        public ushort PhaseAngleSetpoint
        {
            get
            {
                return phaseAngleSetpoint;
            }

            set
            {
                SetProperty(ref phaseAngleSetpoint, value, "PhaseAngleSetpoint");
            }
        }

        public ushort FrequencySetpoint
        {
            get
            {
                return frequencySetpoint;
            }

            set
            {
                SetProperty(ref frequencySetpoint, value, "FrequencySetpoint");
            }
        }

        public ushort PrimaryVoltage
        {
            get
            {
                return primaryVoltage;
            }

            set
            {
                SetProperty(ref primaryVoltage, value, "PrimaryVoltage");
            }
        }

        public ushort SecondaryVoltage
        {
            get
            {
                return secondaryVoltage;
            }

            set
            {
                SetProperty(ref secondaryVoltage, value, "SecondaryVoltage");
            }
        }

        public System.String Version
        {
            get
            {
                return version;
            }

            set
            {
                SetProperty(ref version, value, "Version");
            }
        }

        public SafeObservableCollection<System.String> FieldsHeaders
        {
            get
            {
                return fieldsHeaders;
            }

            set
            {
                SetProperty(ref fieldsHeaders, value, "FieldsHeaders");
            }
        }

        /// <summary>
        /// Creates the fixed set of eight tracks and two empty field headers that both Translate
        /// methods index by position.
        /// </summary>
        public NAD_Model(System.String _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
            int fieldNumber = 8;

            Tracks = new System.Collections.Generic.List<Track>();

            // Exactly two entries, because both Translate methods assign FieldsHeaders[0] and [1]
            // by index.
            FieldsHeaders = new SafeObservableCollection<System.String>(new System.String[] { System.String.Empty, System.String.Empty });


            // One track per pin pair: i runs 1, 3, …, 15, so the first track is named "Piny 1-2"
            // with address 0 and the last is "Piny 15-16" with address 7 (i / 2 truncates).
            for (int i = 1; i <= fieldNumber * 2; i += 2)
            {
                Tracks.Add(new Track(this, $"Piny {i}-{i+1}", (byte)(i / 2)));
            }
        }

        /// <summary>
        /// Used by Newtonsoft.Json; this constructor itself creates no tracks or headers, so they
        /// must come from the serialized data.
        /// </summary>
        [JsonConstructor]
        protected NAD_Model()
        {
        }

        /// <summary>
        /// Returns a new list holding the same Track instances typed as TrackBase, so adding to or
        /// removing from it leaves Tracks unchanged.
        /// </summary>
        public System.Collections.Generic.List<IxvoNix.Core.TrackBase> GetTracks()
        {
            return System.Linq.Enumerable.ToList<IxvoNix.Core.TrackBase>(Enumerable.Cast<IxvoNix.Core.TrackBase>(Tracks));
        }

        public int GetAddress()
        {
            return Address;
        }

        /// <summary>
        /// Values are stored little-endian in each half-page. For track i the low byte goes to
        /// offset 2i+1 and the high byte to 2i+2, so track 0 uses bytes 1–2 and track 7 uses bytes
        /// 15–16, while byte 0 keeps its Basis value. Rows select the field: 0 calibration, 1
        /// ratio, 2 hysteresis, 3 constant component, 4–7 the four alarm levels, 8–10 line length,
        /// resistance and reactance.
        /// </summary>
        public override System.Collections.Generic.List<byte[]> Translate()
        {
            // Working on a deep copy leaves Basis intact for later encodings and keeps every byte
            // not set below at its downloaded value.
            var modified = (System.Collections.Generic.List<byte[]>)Common.Library.Cloner.DeepClone(Basis);

            // Config begin
            for (int i = 0; i < Tracks.Count; i++)
            {
                modified[0][i * 2 + 2] = System.Convert.ToByte((Tracks[i].Calibration >> 8) & 0xFF);
                modified[0][i * 2 + 1] = System.Convert.ToByte((Tracks[i].Calibration) & 0xFF);

                modified[1][i * 2 + 2] = System.Convert.ToByte((Tracks[i].PrimaryRatio >> 8) & 0xFF);
                modified[1][i * 2 + 1] = System.Convert.ToByte((Tracks[i].PrimaryRatio) & 0xFF);
                // Bit 15 of the ratio word carries SecondaryRatio: FiveAmpers (1) adds 0x80 to the
                // high byte. For example, PrimaryRatio 400 (0x0190) with FiveAmpers gives low 0x90
                // and high 0x81; decoding masks with 0x7FFF to get 400 back.
                modified[1][i * 2 + 2] |= (byte)((int)Tracks[i].SecondaryRatio * 128);

                modified[2][i * 2 + 2] = System.Convert.ToByte((Tracks[i].Hysteresis >> 8) & 0xFF);
                modified[2][i * 2 + 1] = System.Convert.ToByte((Tracks[i].Hysteresis) & 0xFF);

                modified[3][i * 2 + 2] = System.Convert.ToByte((Tracks[i].ConstantComponent >> 8) & 0xFF);
                modified[3][i * 2 + 1] = System.Convert.ToByte((Tracks[i].ConstantComponent) & 0xFF);

                for (int j = 4; j < 8; j++)
                {
                    ushort settings;

                    // Absolute mode stores the level times ten, so 12.3 becomes 123. Relative mode
                    // treats the level as a percentage of PrimaryRatio: 50 with PrimaryRatio 200
                    // gives 50 / 100 * 200 * 10 = 1000 (0x03E8). Convert.ToUInt16 rounds the
                    // double and throws OverflowException above 65535.
                    if (!Tracks[i].Absolute)
                    {
                        // Clamps the level to 1–200 percent and writes the clamped value back into
                        // AlarmLevels, so encoding can change the model.
                        Tracks[i].AlarmLevels[j - 4] = Common.Library.MathUtils.LimitToRange(Tracks[i].AlarmLevels[j - 4], 1, 200);
                        settings = System.Convert.ToUInt16(Tracks[i].AlarmLevels[j - 4] / 100 * Tracks[i].PrimaryRatio * 10);
                    }
                    else
                    {
                        settings = System.Convert.ToUInt16(Tracks[i].AlarmLevels[j - 4] * 10);
                    }

                    modified[j][i * 2 + 2] = System.Convert.ToByte((settings >> 8) & 0xFF);
                    modified[j][i * 2 + 1] = System.Convert.ToByte((settings) & 0xFF);
                }

                modified[8][i * 2 + 2] = System.Convert.ToByte((Tracks[i].LineLength >> 8) & 0xFF);
                modified[8][i * 2 + 1] = System.Convert.ToByte((Tracks[i].LineLength) & 0xFF);

                modified[9][i * 2 + 2] = System.Convert.ToByte((Tracks[i].Resistance >> 8) & 0xFF);
                modified[9][i * 2 + 1] = System.Convert.ToByte((Tracks[i].Resistance) & 0xFF);

                modified[10][i * 2 + 2] = System.Convert.ToByte((Tracks[i].Reactance >> 8) & 0xFF);
                modified[10][i * 2 + 1] = System.Convert.ToByte((Tracks[i].Reactance) & 0xFF);
            }

            // Half-page 13 holds module-wide values: the 16-bit voltage setpoint at bytes 1–2,
            // then single bytes for phase angle and frequency, where Convert.ToByte throws
            // OverflowException above 255.
            modified[13][2] = System.Convert.ToByte((VoltageSetpoint >> 8) & 0xFF);
            modified[13][1] = System.Convert.ToByte((VoltageSetpoint) & 0xFF);

            modified[13][3] = System.Convert.ToByte((PhaseAngleSetpoint));
            modified[13][4] = System.Convert.ToByte((FrequencySetpoint));

            // Only an ATS9_MLG parent gets primary and secondary voltage at bytes 13–16; for other
            // parents those bytes keep their Basis values.
            if (Parent is IxvoNix.Core.ConcreteModels.MLG.Concrete.ATS9_MLG)
            {
                modified[13][14] = System.Convert.ToByte((PrimaryVoltage >> 8) & 0xFF);
                modified[13][13] = System.Convert.ToByte((PrimaryVoltage) & 0xFF);

                modified[13][16] = System.Convert.ToByte((SecondaryVoltage >> 8) & 0xFF);
                modified[13][15] = System.Convert.ToByte((SecondaryVoltage) & 0xFF);
            }

            // A parent that is missing or not an MLGBase, a null serial number, or the value
            // "000000" leaves half-page 14 as in Basis. Otherwise the first three bytes returned
            // by FromBase16String go to bytes 1–3.
            var sn = (Parent as MLGBase)?.SerialNumber;
            if (sn != null && sn != "000000")
            {
                byte[] snBytes = sn.FromBase16String(2);

                modified[14][1] = snBytes[0];
                modified[14][2] = snBytes[1];
                modified[14][3] = snBytes[2];
            }

            // Labels follow the configuration half-pages in pairs, each written by TranslateCopy
            // with arguments 16 and 1. With N as NumConfigurationHalfPages, the module header uses
            // N and N+1, track i uses N+2(i+1) and the next half-page (N+2 to N+17 for eight
            // tracks), and the two field headers use N+18 to N+21.
            StandardLabelTranslator.TranslateCopy(this.Header, 16, 1, new byte[][] { modified[NumConfigurationHalfPages], modified[NumConfigurationHalfPages + 1] });

            for (int i = 0; i < 8; i++)
            {
                StandardLabelTranslator.TranslateCopy(this.Tracks[i].Header, 16, 1, new byte[][] { modified[NumConfigurationHalfPages + (i + 1) * 2], modified[NumConfigurationHalfPages + (i + 1) * 2 + 1] });
            }

            for (int i = 0; i < 2; i++)
            {
                StandardLabelTranslator.TranslateCopy(this.FieldsHeaders[i], 16, 1, new byte[][] { modified[NumConfigurationHalfPages + 16 + (i + 1) * 2], modified[NumConfigurationHalfPages + 16 + (i + 1) * 2 + 1] });
            }



            return modified;
        }

        /// <summary>
        /// Decodes the layout that Translate() writes, after base.Translate(raw) has run. Absolute
        /// is not stored in the bytes, so each track's current Absolute setting decides how its
        /// alarm words are read.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            for (int i = 0; i < Tracks.Count; i++)
            {
                Tracks[i].Calibration = System.BitConverter.ToUInt16(new[] { raw[0][i * 2 + 1], raw[0][i * 2 + 2] }, 0);

                var dev = System.BitConverter.ToUInt16(new[] { raw[1][i * 2 + 1], raw[1][i * 2 + 2] }, 0);
                // Masking strips bit 15, which belongs to SecondaryRatio; the comparison turns
                // that bit into 0 or 1, that is OneAmper or FiveAmpers.
                Tracks[i].PrimaryRatio = System.Convert.ToUInt16(dev & 0x7FFF);
                Tracks[i].SecondaryRatio = (Track.SecondaryRatioValues)System.Convert.ToInt32((dev & 0x8000) > 0);

                Tracks[i].Hysteresis = System.BitConverter.ToUInt16(new[] { raw[2][i * 2 + 1], raw[2][i * 2 + 2] }, 0);

                Tracks[i].ConstantComponent = System.BitConverter.ToUInt16(new[] { raw[3][i * 2 + 1], raw[3][i * 2 + 2] }, 0);

                for (int j = 4; j < 8; j++)
                {
                    var raw_val = System.BitConverter.ToUInt16(new[] { raw[j][i * 2 + 1], raw[j][i * 2 + 2] }, 0);
                
                    // Relative mode inverts the encoding using the PrimaryRatio decoded earlier in
                    // this same iteration, so that step must stay first. For example, 1000 / 10 /
                    // 200 * 100 = 50 percent, which is then clamped to 1–200.
                    if(!Tracks[i].Absolute)
                    {
                        Tracks[i].AlarmLevels[j - 4] = System.Convert.ToDouble(raw_val / 10d / Tracks[i].PrimaryRatio * 100d);
                        Tracks[i].AlarmLevels[j - 4] = Common.Library.MathUtils.LimitToRange(Tracks[i].AlarmLevels[j - 4], 1, 200);
                    }
                    else
                    {
                        Tracks[i].AlarmLevels[j - 4] = System.Convert.ToDouble(raw_val / 10d);
                    }
                }

                Tracks[i].LineLength = System.BitConverter.ToUInt16(new[] { raw[8][i * 2 + 1], raw[8][i * 2 + 2] }, 0);

                Tracks[i].Resistance = System.BitConverter.ToUInt16(new[] { raw[9][i * 2 + 1], raw[9][i * 2 + 2] }, 0);

                Tracks[i].Reactance = System.BitConverter.ToUInt16(new[] { raw[10][i * 2 + 1], raw[10][i * 2 + 2] }, 0);
            }

            VoltageSetpoint = System.BitConverter.ToUInt16(new[] { raw[13][1], raw[13][2] }, 0);
            PhaseAngleSetpoint = System.Convert.ToUInt16(raw[13][3]);
            FrequencySetpoint = System.Convert.ToUInt16(raw[13][4]);

            // Mirrors the encoding: voltages are read only for an ATS9_MLG parent, and the serial
            // number in half-page 14 is not read back.
            if (Parent is IxvoNix.Core.ConcreteModels.MLG.Concrete.ATS9_MLG)
            {
                PrimaryVoltage = System.BitConverter.ToUInt16(new[] { raw[13][13], raw[13][14] }, 0);
                SecondaryVoltage = System.BitConverter.ToUInt16(new[] { raw[13][15], raw[13][16] }, 0);
            }

            // Reads the labels from the same half-page pairs that Translate() fills.
            Header = StandardLabelTranslator.Translate(new byte[][] { raw[NumConfigurationHalfPages], raw[NumConfigurationHalfPages + 1] });

            for (int i = 0; i < 8; i++)
            {
                Tracks[i].Header = StandardLabelTranslator.Translate(new byte[][] { raw[NumConfigurationHalfPages + (i + 1) * 2], raw[NumConfigurationHalfPages + (i + 1) * 2 + 1] });
            }

            for (int i = 0; i < 2; i++)
            {
                FieldsHeaders[i] = StandardLabelTranslator.Translate(new byte[][] { raw[NumConfigurationHalfPages + 16 + (i + 1) * 2], raw[NumConfigurationHalfPages + 16 + (i + 1) * 2 + 1] });
            }
        }

    }
}
