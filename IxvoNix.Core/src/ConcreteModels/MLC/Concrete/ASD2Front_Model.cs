/*
 * Holds the settings of a front panel with 32 LEDs in four columns of eight, two sections of 32
 * screen labels, two passwords and several panel options, and converts them to and from a list of
 * byte rows. Initialize builds the default LEDs, groups and labels, and both Translate methods
 * index those lists by fixed counts, so the lists must be populated first. The writer clones Basis
 * and overwrites fixed positions, and the reader takes the same positions back. The two must stay
 * in step: row 2 holds options, rows 4–35 hold LED logic points, rows from 36 hold trigger bytes,
 * rows from NumConfigurationHalfPages hold headers, rows 170–201 hold section labels and row 202
 * holds section headers.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete {
    public class ASD2Front_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications {

        /// <summary>
        /// Each LED in this list is also held by one LEDGroup, so both lists reference the same
        /// objects.
        /// </summary>
        private List<LED> leds;
        private List<LEDGroup> ledGroups;
        private List<ScreenLabel> sectionOneLabels;
        private List<ScreenLabel> sectionTwoLabels;
        private string sectionOneHeader;
        private string sectionTwoHeader;
        private short levelOnePassword;
        private short levelTwoPassword;
        private FRONTPANEL_DEFAULT_ACCESS_LEVEL defaultAccessLevel;
        private FRONTPANEL_LANGUAGE language;
        private SCHEMATICS schematics;
        private bool isClutch;

        public List<LED> LEDs {
            get => leds; set => SetProperty(ref leds, value);
        }
        public List<LEDGroup> LEDGroups {
            get => ledGroups; set => SetProperty(ref ledGroups, value);
        }
        public List<ScreenLabel> SectionOneLabels {
            get => sectionOneLabels; set => SetProperty(ref sectionOneLabels, value);
        }
        public List<ScreenLabel> SectionTwoLabels {
            get => sectionTwoLabels; set => SetProperty(ref sectionTwoLabels, value);
        }
        public string SectionOneHeader {
            get => sectionOneHeader; set => SetProperty(ref sectionOneHeader, value);
        }
        public string SectionTwoHeader {
            get => sectionTwoHeader; set => SetProperty(ref sectionTwoHeader, value);
        }
        public short LevelOnePassword {
            get => levelOnePassword; set
            {
                // Values are clamped to 0–9999 instead of rejected, so a read of an out-of-range
                // stored value also lands in range; for example, -5 becomes 0 and 12000 becomes
                // 9999.
                if (value < 0)
                    SetProperty(ref levelOnePassword, (short)0);
                else if (value > 9999)
                    SetProperty(ref levelOnePassword, (short)9999);
                else
                    SetProperty(ref levelOnePassword, value);
            }
        }
        public short LevelTwoPassword {
            get => levelTwoPassword; set
            {
                if (value < 0)
                    SetProperty(ref levelTwoPassword, (short)0);
                else if (value > 9999)
                    SetProperty(ref levelTwoPassword, (short)9999);
                else
                    SetProperty(ref levelTwoPassword, value);
            }
        }
        public FRONTPANEL_DEFAULT_ACCESS_LEVEL DefaultAccessLevel {
            get => defaultAccessLevel; set => SetProperty(ref defaultAccessLevel, value);
        }
        public FRONTPANEL_LANGUAGE Language {
            get => language; set => SetProperty(ref language, value);
        }
        public SCHEMATICS Schematics {
            get => schematics; set => SetProperty(ref schematics, value);
        }

        /// <summary>
        /// Stored on the device as one less than this value, so the default of 1 is written as 0.
        /// </summary>
        public byte MaxAIPage {
            get => maxAIPage; set => SetProperty(ref maxAIPage, value);
        }
        public byte MaxDIPage {
            get => maxDIPage; set => SetProperty(ref maxDIPage, value);
        }
        public byte MaxDOPage {
            get => maxDOPage; set => SetProperty(ref maxDOPage, value);
        }
        public bool IsClutch {
            get => isClutch; set => SetProperty(ref isClutch, value);
        }

        public enum SCHEMATICS {
            [Description("Jednosekcyjny")]
            SINGLE_SECTION,
            [Description("Dwusekcyjny")]
            DOUBLE_SECTION,
        }

        private byte maxAIPage = 1;
        private byte maxDIPage = 1;
        private byte maxDOPage = 1;

        /// <summary>
        /// Lets Json.NET create the object before filling its properties.
        /// </summary>
        [JsonConstructor]
        private ASD2Front_Model() { }
        public ASD2Front_Model(string _header,int _ID,ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        public override void Initialize() {
            base.Initialize();

            ServiceStrategy = new StandardServiceStrategy();

            SectionOneLabels = new List<ScreenLabel>();
            SectionTwoLabels = new List<ScreenLabel>();

            // Both sections get 32 default labels numbered from 1, which matches the 32-entry
            // loops that read the sections back.
            for (int i = 1; i <= 32; i++) {
                SectionOneLabels.Add(new ScreenLabel(string.Format("Przewód {0}", i)));
                SectionTwoLabels.Add(new ScreenLabel(string.Format("Przewód {0}", i)));
            }

            LEDGroups = new List<LEDGroup>
            {
                new LEDGroup("Kolumna 1") {},
                new LEDGroup("Kolumna 2") {},
                new LEDGroup("Kolumna 3") {},
                new LEDGroup("Kolumna 4") {}
            };

            LEDs = new List<LED>();
            // LED i goes to column i / 8, so LEDs 0–7 fill the first column and LED 31 lands in
            // the fourth.
            for (int i = 0; i < 32; i++) {
                var led = new LED()
                {
                    Name = string.Format("Led {0}", i + 1)
                };

                LEDs.Add(led);
                LEDGroups[i / 8].LEDs.Add(led);
            }
        }

        public override List<byte[]> Translate() {
            // Works on a deep copy so Basis keeps its template bytes; every write below overwrites
            // a fixed offset in that copy.
            List<byte[]> data = Basis.DeepClone();

            byte[] pointTriggers = new byte[64];

            data[2][1] = (byte)Language;
            data[2][2] = (byte)Schematics;
            data[2][12] = (byte)(IsClutch ? 1 : 0);
            byte[] passwordBytes;
            // Each short is split into two bytes in BitConverter's order, and the reader rebuilds
            // it with BitConverter.ToInt16, so the round trip keeps the value.
            passwordBytes = BitConverter.GetBytes(LevelOnePassword);
            data[2][4] = passwordBytes[0];
            data[2][5] = passwordBytes[1];
            passwordBytes = BitConverter.GetBytes(LevelTwoPassword);
            data[2][6] = passwordBytes[0];
            data[2][7] = passwordBytes[1];

            data[2][8] = (byte)(MaxAIPage - 1);
            data[2][9] = (byte)(MaxDIPage - 1);
            data[2][10] = (byte)(MaxDOPage - 1);

            data[2][11] = (byte)DefaultAccessLevel;

            // Rows 132 and 133 are replaced by fresh zero-filled 22-byte arrays, so their Basis
            // contents do not carry over.
            data[132] = new byte[22];
            data[133] = new byte[22];

            // Each LED yields at least 18 bytes: bytes 0–14 go to its own row (LED i to row i + 4,
            // from offset 1), bytes 15–16 are collected as trigger bytes, and bits 0–2 of byte 17
            // are scattered into bitmaps.
            for (int i = 0; i < 32; i++) {
                var resultList = LEDs[i].TranslateLogicPoints();
                Array.Copy(resultList, 0, data[i + 4], 1, 15);
                Array.Copy(resultList, 15, pointTriggers, i * 2, 2);

                // Bitmap position for LED i is byte i / 8 and bit i % 8; for LED 10 that is bit 2
                // of bytes 2 and 10 in one row and bit 2 of byte 3 in the last row.
                BitUtils.ToggleBit(ref data[NumConfigurationHalfPages - 2][(i / 8) + 1], i % 8, BitUtils.IsBitSet(resultList[17], 0));
                BitUtils.ToggleBit(ref data[NumConfigurationHalfPages - 2][(i / 8) + 9], i % 8, BitUtils.IsBitSet(resultList[17], 1));
                BitUtils.ToggleBit(ref data[NumConfigurationHalfPages - 1][(i / 8) + 2], i % 8, BitUtils.IsBitSet(resultList[17], 2));
            }

            // The 64 trigger bytes are packed 15 per row from offset 1, filling rows 36–40; byte
            // 63 lands in row 40 at offset 4.
            for (int i = 0; i < 64; i++) {
                data[(i / 15) + 36][(i % 15) + 1] = pointTriggers[i];
            }

            for (int i = 0; i < 36; i++) {
                // The 36 label rows form four blocks of nine: slot 0 of each block is the column
                // label and slots 1–8 are that column's LED headers. For i = 10, the LED index is
                // 10 - 2 = 8, the first LED of column two.
                if (i % 9 != 0)
                    StandardLabelTranslator.TranslateCopy(LEDs[i - (i / 9 + 1)].Header, 16, 1, data[NumConfigurationHalfPages + i]);
                else
                    StandardLabelTranslator.TranslateCopy(LEDGroups[i / 9].Label, 16, 1, data[NumConfigurationHalfPages + i]);
            }

            // All 64 labels become 8 bytes each, first section then second, giving 512 bytes.
            var labelList = new List<byte[]>();
            for (int i = 0; i < SectionOneLabels.Count; i++) {
                var labelBytes = new byte[8];
                StandardLabelTranslator.TranslateCopy(SectionOneLabels[i].Label, 8, 0, labelBytes);
                labelList.Add(labelBytes);
            }

            for (int i = 0; i < SectionTwoLabels.Count; i++) {
                var labelBytes = new byte[8];
                StandardLabelTranslator.TranslateCopy(SectionTwoLabels[i].Label, 8, 0, labelBytes);
                labelList.Add(labelBytes);
            }

            var labelListBytes = labelList.SelectMany(i => i).ToArray();

            // The 512 bytes go 16 per row from offset 1 into rows 170–201; the second section
            // starts at row 186.
            for (int i = 0; i < labelListBytes.Length; i++) {
                data[170 + (i / 16)][(i % 16) + 1] = labelListBytes[i];
            }

            // Only the first four translated bytes of each section header are kept, at offsets 1
            // and 5 of row 202.
            Array.Copy(StandardLabelTranslator.Translate(SectionOneHeader), 0, data[202], 1, 4);
            Array.Copy(StandardLabelTranslator.Translate(SectionTwoHeader), 0, data[202], 5, 4);

            // The model header spans the last two label rows, 16 bytes each from offset 1.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, data[NumConfigurationHalfPages + LabelCount - 2], data[NumConfigurationHalfPages + LabelCount - 1]);

            return data;
        }

        public override void Translate(List<byte[]> rawData) {
            // Options are read from the same offsets the writer uses, and page counts get back the
            // one subtracted there.
            base.Translate(rawData);

            Language = (FRONTPANEL_LANGUAGE)rawData[2][1];
            Schematics = (SCHEMATICS)rawData[2][2];
            IsClutch = rawData[2][12] > 0 ? true : false;
            // The password setters clamp the rebuilt value, so a negative stored short reads as 0.
            LevelOnePassword = BitConverter.ToInt16(new byte[] { rawData[2][4], rawData[2][5] }, 0);
            LevelTwoPassword = BitConverter.ToInt16(new byte[] { rawData[2][6], rawData[2][7] }, 0);
            DefaultAccessLevel = (FRONTPANEL_DEFAULT_ACCESS_LEVEL)rawData[2][11];
            MaxAIPage = (byte)(rawData[2][8] + 1);
            MaxDIPage = (byte)(rawData[2][9] + 1);
            MaxDOPage = (byte)(rawData[2][10] + 1);

            // Takes 15 bytes from each of rows 36–41, which is 90 bytes; only the first 64 are
            // used below.
            var pointTriggers = rawData.Skip(36).Take(6).Select(x => x.Skip(1).Take(15)).SelectMany(x => x).ToArray();

            for (int i = 0; i < 32; i++) {
                // The 18-byte block is rebuilt in the layout the LED's own TranslateLogicPoints
                // produces on write, and byte 17 starts at zero, so only the three bitmap bits are
                // set in it.
                byte[] ledPoints = new byte[18];
                Array.Copy(rawData[i + 4], 1, ledPoints, 0, 15);
                Array.Copy(pointTriggers, i * 2, ledPoints, 15, 2);

                BitUtils.ToggleBit(ref ledPoints[17], 0,
                    BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 2][(i / 8) + 1], i % 8));
                BitUtils.ToggleBit(ref ledPoints[17], 1, 
                    BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 2][(i / 8) + 9], i % 8));
                BitUtils.ToggleBit(ref ledPoints[17], 2,
                    BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 1][(i / 8) + 2], i % 8));

                LEDs[i].TranslateLogicPoints(ledPoints);
            }

            // Uses the same nine-slot block layout as the writer to tell column labels from LED
            // headers.
            for (int i = 0; i < 36; i++) {
                if (i % 9 != 0)
                    LEDs[i - (i / 9 + 1)].Header = StandardLabelTranslator.Translate(
                        rawData[NumConfigurationHalfPages + i], 16, 1);
                else
                    LEDGroups[i / 9].Label = StandardLabelTranslator.Translate(
                        rawData[NumConfigurationHalfPages + i], 16, 1);
            }

            List<byte> data = new List<byte>();

            // Reads the fixed 512 bytes from rows 170–201, whatever the current label counts are.
            for (int i = 0; i < 16 * 32; i++) {
                data.Add(rawData[170 + (i / 16)][(i % 16) + 1]);
            }

            byte[] buffer = new byte[8];
            for(int i = 0; i < SectionOneLabels.Count; i++) {
                data.CopyTo(i * 8, buffer, 0, 8);
                SectionOneLabels[i].Label = StandardLabelTranslator.Translate(buffer, 8, 0);
            }
            // The second section is read from byte offset 256 (8 × 32); the loop runs over
            // SectionOneLabels, so SectionTwoLabels must have at least as many entries.
            ForEach.Indexed(SectionOneLabels, (label, i) =>
            {
                data.CopyTo((i * 8) + 8 * 32, buffer, 0, 8);
                SectionTwoLabels[i].Label = StandardLabelTranslator.Translate(buffer, 8, 0);
            });

            // Reuses the 8-byte buffer, but only its first four bytes are translated for each
            // header.
            Array.Copy(rawData[202], 1, buffer, 0, 4);
            SectionOneHeader = StandardLabelTranslator.Translate(buffer, 4, 0);
            Array.Copy(rawData[202], 5, buffer, 0, 4);
            SectionTwoHeader = StandardLabelTranslator.Translate(buffer, 4, 0);

            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + LabelCount - 2],
                rawData[NumConfigurationHalfPages + LabelCount - 1], 16, 1);
        }

        /// <summary>
        /// Hands back the LED list, so each LED is managed for logic-point duplication.
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers() => LEDs;
    }
}
