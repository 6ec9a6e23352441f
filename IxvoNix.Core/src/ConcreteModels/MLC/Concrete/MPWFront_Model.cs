/*
 * Holds the editable settings of a 32-LED front panel and converts them to and from a list of byte
 * arrays, one per configuration half page. The settings are passwords, language, schematic, page
 * limits, LED colours, logic-point duplications and screen labels. Initialize must run first: it
 * picks the service, fetch and write strategies, builds the default labels and four LED groups,
 * and creates 32 LEDs with LED i placed in group i / 8. Translate() overwrites fixed byte
 * positions in a deep copy of Basis, and Translate(rawData) reads the same positions back, so the
 * two must keep one layout. Field offsets within each half page start at byte 1.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete
{

    public class MPWFront_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications
    {
        /// <summary>
        /// Schematyki.
        /// </summary>
        public enum SCHEMATICS : int
        {
            /// <summary>
            /// The numeric value, not the description, is what Translate writes as a byte to page 2
            /// byte 2 and casts back on read, so values must fit in a byte.
            /// </summary>
            [Description("Dwa dopływy")]
            TWO_INPUTS = 50,
            [Description("Dwa dopływy, sprzęgło")]
            TWO_INPUTS_CLUTCH = 51
        }

        /// <summary>
        /// Page limits are kept one-based here but stored zero-based, so the default 1 is written
        /// as 0 into page 2 bytes 8 to 10.
        /// </summary>
        private byte maxAIPage = 1;
        private byte maxDIPage = 1;
        private byte maxDOPage = 1;

        /// <summary>
        /// Both lists hold the same LED objects, because Initialize adds each LED to LEDs and to
        /// one group, so a change made through either list is seen by both.
        /// </summary>
        private List<LED> leds;
        private List<LEDGroup> ledGroups;
        private short levelOnePassword;
        private short levelTwoPassword;
        private FRONTPANEL_DEFAULT_ACCESS_LEVEL defaultAccessLevel;
        private FRONTPANEL_LANGUAGE language;
        private SCHEMATICS schematics;
        private bool isClutch;

        /// <summary>
        /// Translate writes these labels in list order to fixed pages, and each label's count and
        /// MaxLength decide which bytes it occupies.
        /// </summary>
        private List<ScreenLabel> inflowsLabels;
        private List<ScreenLabel> switchesLabels;
        private List<ScreenLabel> switchboardsLabels;
        private List<ScreenLabel> settingsLabels;

        public List<LED> LEDs { get => leds; set => SetProperty(ref leds, value); }
        public List<LEDGroup> LEDGroups { get => ledGroups; set => SetProperty(ref ledGroups, value); }
        public short LevelOnePassword
        {
            get => levelOnePassword;
            set
            {
                // Out-of-range values are clamped rather than rejected, so -5 stores 0 and 12000
                // stores 9999. Translate(rawData) assigns through this setter, so a value read
                // from raw data is clamped too.
                if (value < 0)
                    SetProperty(ref levelOnePassword, 0);
                else if (value > 9999)
                    SetProperty(ref levelOnePassword, 9999);
                else
                    SetProperty(ref levelOnePassword, value);
            }
        }
        public short LevelTwoPassword
        {
            get => levelTwoPassword;
            set
            {
                // Same clamping to 0 through 9999 as LevelOnePassword.
                if (value < 0)
                    SetProperty(ref levelTwoPassword, 0);
                else if (value > 9999)
                    SetProperty(ref levelTwoPassword, 9999);
                else
                    SetProperty(ref levelTwoPassword, value);
            }
        }
        public FRONTPANEL_DEFAULT_ACCESS_LEVEL DefaultAccessLevel { get => defaultAccessLevel; set => SetProperty(ref defaultAccessLevel, value); }
        public FRONTPANEL_LANGUAGE Language { get => language; set => SetProperty(ref language, value); }
        public SCHEMATICS Schematics { get => schematics; set => SetProperty(ref schematics, value); }
        public byte MaxAIPage { get => maxAIPage; set => SetProperty(ref maxAIPage, value); }
        public byte MaxDIPage { get => maxDIPage; set => SetProperty(ref maxDIPage, value); }
        public byte MaxDOPage { get => maxDOPage; set => SetProperty(ref maxDOPage, value); }
        public bool IsClutch { get => isClutch; set => SetProperty(ref isClutch, value); }
        public List<ScreenLabel> InflowsLabels { get => inflowsLabels; set => SetProperty(ref inflowsLabels, value); }
        public List<ScreenLabel> SwitchesLabels { get => switchesLabels; set => SetProperty(ref switchesLabels, value); }
        public List<ScreenLabel> SwitchboardsLabels { get => switchboardsLabels; set => SetProperty(ref switchboardsLabels, value); }
        public List<ScreenLabel> SettingsLabels { get => settingsLabels; set => SetProperty(ref settingsLabels, value); }

        [JsonConstructor]
        private MPWFront_Model() : base() { }
        public MPWFront_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
        public override void Initialize()
        {
            base.Initialize();
            ServiceStrategy = new StandardServiceStrategy();
            FetcherStrategy = new MultiprocessorFrontPanelFetcherStrategy();
            WriterStrategy = new MultiprocessorFrontPanelWriterStrategy();

            //Opisy ekranów START
            InflowsLabels = new List<ScreenLabel>()
            {
                new ScreenLabel("TPW1", 4),
                new ScreenLabel("TPW2", 4)
            };
            // These are 21 four-character labels; together with the two inflow labels they fill
            // pages 80 to 85 in Translate, four per page.
            SwitchesLabels = new List<ScreenLabel>()
            {
                new ScreenLabel("A", 4),
                new ScreenLabel("B", 4),
                new ScreenLabel("S", 4),

                new ScreenLabel("1A - AC", 4),
                new ScreenLabel("1B", 4),
                new ScreenLabel("1C", 4),
                new ScreenLabel("1D", 4),

                new ScreenLabel("2A - 24/48", 4),
                new ScreenLabel("2B", 4),
                new ScreenLabel("2C", 4),
                new ScreenLabel("2D", 4),

                new ScreenLabel("3A - DC S1", 4),
                new ScreenLabel("3B", 4),
                new ScreenLabel("3C", 4),
                new ScreenLabel("3D", 4),

                new ScreenLabel("4A - DC S2", 4),
                new ScreenLabel("4B", 4),
                new ScreenLabel("4C", 4),
                new ScreenLabel("4D", 4),

                new ScreenLabel("SEK1", 4),
                new ScreenLabel("SEK2", 4)
            };
            // Each switchboard label holds up to 32 characters across two consecutive half pages,
            // which puts the five defaults in pages 86 to 95.
            SwitchboardsLabels = new List<ScreenLabel>()
            {
                new ScreenLabel("Rozdzielnia 1", 32),
                new ScreenLabel("Rozdzielnia 2", 32),
                new ScreenLabel("Rozdzielnia 3", 32),
                new ScreenLabel("Rozdzielnia 4", 32),
                new ScreenLabel("Rozdzielnia 5", 32)
            };
            // Each setting label fills one page from 96 to 99, with 16 characters each.
            SettingsLabels = new List<ScreenLabel>()
            {
                new ScreenLabel("Nastawa 1", 16),
                new ScreenLabel("Nastawa 2", 16),
                new ScreenLabel("Nastawa 3", 16),
                new ScreenLabel("Nastawa 4", 16)
            };
            //Opisy ekranów END

            LEDGroups = new List<LEDGroup>()
            {
                new LEDGroup("Kolumna 1"),
                new LEDGroup("Kolumna 2"),
                new LEDGroup("Kolumna 3"),
                new LEDGroup("Kolumna 4")
            };
            LEDs = new List<LED>();
            // LED i goes into group i / 8, so LEDs 0 to 7 form Kolumna 1 and LEDs 24 to 31 form
            // Kolumna 4; both Translate methods index exactly 32 LEDs in this order.
            for (int i = 0; i < 32; i++)
            {
                var led = new LED()
                {
                    Name = string.Format("Led {0}", i + 1)
                };
                LEDs.Add(led);
                LEDGroups[i / 8].LEDs.Add(led);
            }
        }
        public override List<byte[]> Translate()
        {
            // The deep copy leaves Basis untouched, and every byte not set below keeps its Basis
            // value.
            var rawData = Basis.DeepClone();
            // There are two negation-flag bytes per LED. Byte 2i holds the bits for duplications 0
            // to 7 and byte 2i+1 those for 8 to 14, each at bit j % 8.
            var cfgBuffer = new byte[64];
            //Strona 2
            rawData[2][1] = (byte)Language;
            rawData[2][2] = (byte)Schematics;
            // BitConverter gives the short in the machine's byte order, and Translate(rawData)
            // reverses it with BitConverter.ToInt16.
            var rawPasswordBytes = BitConverter.GetBytes(LevelOnePassword);
            rawData[2][4] = rawPasswordBytes[0];
            rawData[2][5] = rawPasswordBytes[1];
            rawPasswordBytes = BitConverter.GetBytes(LevelTwoPassword);
            rawData[2][6] = rawPasswordBytes[0];
            rawData[2][7] = rawPasswordBytes[1];
            // The value is stored zero-based, and Translate(rawData) adds one back.
            rawData[2][8] = (byte)(MaxAIPage - 1);
            rawData[2][9] = (byte)(MaxDIPage - 1);
            rawData[2][10] = (byte)(MaxDOPage - 1);
            rawData[2][11] = (byte)DefaultAccessLevel;

            // The last two half pages are rebuilt from zeros, so the colour bits set below start
            // cleared instead of inheriting bits from Basis.
            rawData[NumConfigurationHalfPages - 2] = new byte[22];
            rawData[NumConfigurationHalfPages - 1] = new byte[22];
            for (int i = 0; i < 32; i++)
            {
                // Page i + 4 holds LED i's duplication numbers in bytes 1 to 15, one per slot, and
                // the slots left unused are then filled with 255.
                for (int j = 0; j < LEDs[i].LogicalPointDuplications.Count; j++)
                {
                    //Mamy w każdej stronie numery logicznych punktów powielenia i ich flagi
                    rawData[i + 4][j + 1] = LEDs[i].LogicalPointDuplications[j].Number;
                    //Ustawiamy flagę
                    if (j < 8)
                        cfgBuffer[i * 2].ToggleBit(j % 8, LEDs[i].LogicalPointDuplications[j].IsNegation);
                    else
                        cfgBuffer[i * 2 + 1].ToggleBit(j % 8, LEDs[i].LogicalPointDuplications[j].IsNegation);
                }
                //Punkty powielenia, które nie są użyte ustawiamy na 255 
                for (int j = LEDs[i].LogicalPointDuplications.Count; j < 15; j++)
                    rawData[i + 4][j + 1] = 255;

                // Colour bits are spread over three bitmaps, at bit i % 8 of a byte chosen by i /
                // 8. For LED 10, bit 0 goes to byte 2 and bit 1 to byte 10 of the second-to-last
                // page, and bit 2 goes to byte 3 of the last page, each at bit 2.
                rawData[NumConfigurationHalfPages - 2][i / 8 + 1].ToggleBit(i % 8, ((byte)LEDs[i].Color).IsBitSet(0));
                rawData[NumConfigurationHalfPages - 2][i / 8 + 9].ToggleBit(i % 8, ((byte)LEDs[i].Color).IsBitSet(1));
                rawData[NumConfigurationHalfPages - 1][i / 8 + 2].ToggleBit(i % 8, ((byte)LEDs[i].Color).IsBitSet(2));
            }

            // The 64 flag bytes are packed 15 per page starting at page 36, so pages 36 to 39 are
            // full and page 40 gets bytes 1 to 4. For example, j = 17 lands in page 37, byte 3.
            for (int j = 0; j < 64; j++)
                rawData[j / 15 + 36][j % 15 + 1] = cfgBuffer[j];

            // The 36 label pages start at NumConfigurationHalfPages, with each group label
            // followed by its eight LED headers. For example, i = 9 is the second group's label,
            // and i = 10 maps to LED 10 - (1 + 1) = 8, that group's first LED.
            for (int i = 0; i < 36; i++)
            {
                if (i % 9 != 0)
                    StandardLabelTranslator.TranslateCopy(LEDs[i - (i / 9 + 1)].Header, 16, 1, rawData[NumConfigurationHalfPages + i]);
                else
                    StandardLabelTranslator.TranslateCopy(LEDGroups[i / 9].Label, 16, 1, rawData[NumConfigurationHalfPages + i]);
            }

            // Inflow and switch labels are packed back to back from page 80, byte 1, and once
            // counter passes 16 the next label starts on the next page. With the default four-byte
            // labels counter runs 1, 5, 9, 13, 17, so four labels fit per page.
            var index = 80;
            var counter = 1;
            foreach (var screenLabels in new List<List<ScreenLabel>>() { InflowsLabels, SwitchesLabels })
            {
                foreach (var label in screenLabels)
                {
                    StandardLabelTranslator.TranslateCopy(label.Label, label.MaxLength, counter, rawData[index]);
                    counter += label.MaxLength;
                    if (counter > 16)
                    {
                        index++;
                        counter = 1;
                    }
                }
            }

            index = 86;
            foreach (var label in SwitchboardsLabels)
            {
                // Each switchboard label spans two pages, so index moves by 2.
                StandardLabelTranslator.TranslateCopy(label.Label, 16, 1, rawData[index], rawData[index + 1]);
                index += 2;
            }

            index = 96;
            foreach (var label in SettingsLabels)
            {
                StandardLabelTranslator.TranslateCopy(label.Label, 16, 1, rawData[index]);
                index++;
            }

            // The panel header takes the last two label pages.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, rawData[NumConfigurationHalfPages + LabelCount - 2],
                                                                 rawData[NumConfigurationHalfPages + LabelCount - 1]);
            return rawData;
        }
        public override void Translate(List<byte[]> rawData)
        {
            // The base translation runs before any of the fields below are read.
            base.Translate(rawData);
            //Strona 0,1 zajęta jako instrukcja   
            Language = (FRONTPANEL_LANGUAGE)rawData[2][1];
            Schematics = (SCHEMATICS)rawData[2][2];
            // This assigns through the clamping setter, so a stored value outside 0 to 9999 is
            // limited.
            LevelOnePassword = BitConverter.ToInt16(new byte[] { rawData[2][4], rawData[2][5] }, 0);
            LevelTwoPassword = BitConverter.ToInt16(new byte[] { rawData[2][6], rawData[2][7] }, 0);
            DefaultAccessLevel = (FRONTPANEL_DEFAULT_ACCESS_LEVEL)rawData[2][11];
            // This adds back the one subtracted on write, and a stored 255 wraps to 0 in the byte
            // cast.
            MaxAIPage = (byte)(rawData[2][8] + 1);
            MaxDIPage = (byte)(rawData[2][9] + 1);
            MaxDOPage = (byte)(rawData[2][10] + 1);

            // This rebuilds the flag buffer from bytes 1 to 15 of pages 36 to 41, which is 90
            // bytes. Only the first 64 are read, in the same order the writer placed them.
            byte[] cfgBuffer = rawData.Skip(36).Take(6).
                Select(x => x.Skip(1).Take(15)).
                SelectMany(x => x).ToArray();

            for (int i = 0; i < 32; i++)
            {
                // This is the record handed to the LED: bytes 0 to 14 are duplication numbers, 15
                // and 16 are negation flags, and 17 holds the three colour bits gathered from the
                // bitmap positions that Translate() sets.
                var rawLedData = new byte[18];
                rawData[i + 4].Skip(1).Take(15).ToArray().CopyTo(rawLedData, 0); //Kopiowanie logic points co jest tylko na jednej stronie
                rawLedData[15] = cfgBuffer[i * 2];
                rawLedData[16] = cfgBuffer[i * 2 + 1];
                byte first17thByteStructure = 0;
                first17thByteStructure.ToggleBit(0, rawData[NumConfigurationHalfPages - 2][i / 8 + 1].IsBitSet(i % 8));
                first17thByteStructure.ToggleBit(1, rawData[NumConfigurationHalfPages - 2][i / 8 + 9].IsBitSet(i % 8));
                first17thByteStructure.ToggleBit(2, rawData[NumConfigurationHalfPages - 1][i / 8 + 2].IsBitSet(i % 8));
                rawLedData[17] = first17thByteStructure;

                LEDs[i].TranslateLogicPoints(rawLedData);
            }

            // This uses the same mapping as on write, where every ninth page is a group label and
            // the pages between are LED headers.
            for (int i = 0; i < 36; i++)
            {
                if (i % 9 != 0)
                    LEDs[i - (i / 9 + 1)].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16);
                else
                    LEDGroups[i / 9].Label = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16);
            }
            // Bytes 1 to 16 of pages 80 to 99 are joined into one 320-byte buffer, and labels are
            // read at running offsets from 0. This lines up with the page-wrapping writer only
            // while label lengths fill each 16-byte page exactly, as the default length 4 does.
            byte[] buffer = rawData.Skip(80).Take(20).
                Select(x => x.Skip(1).Take(16)).
                SelectMany(x => x).ToArray();
            int counter = 0;
            foreach (var screenLabels in new List<List<ScreenLabel>>() { InflowsLabels, SwitchesLabels })
            {
                foreach (var label in screenLabels)
                {
                    label.Label = StandardLabelTranslator.Translate(buffer, label.MaxLength, counter);
                    counter += label.MaxLength;
                }
            }

            int index = 86;
            foreach (var label in SwitchboardsLabels)
            {
                // Each switchboard label is read back from a pair of pages.
                label.Label = StandardLabelTranslator.Translate(rawData[index], rawData[index + 1], 16);
                index += 2;
            }

            index = 96;
            foreach (var label in SettingsLabels)
            {
                label.Label = StandardLabelTranslator.Translate(rawData[index], 16);
                index++;
            }

            // The header is read from the last two label pages.
            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + LabelCount - 2],
                                                       rawData[NumConfigurationHalfPages + LabelCount - 1], 16);
        }

        /// <summary>
        /// This returns the LED list itself, so callers see the same LED objects the panel holds.
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return LEDs;
        }
    }
}
