/*
 * Holds the settings of a front panel and converts them to and from a list of byte arrays
 * (half-pages) in both directions: 32 LEDs in four columns, supply and switch labels, two access
 * passwords and page limits. Initialize builds the LEDs, columns and labels. Both Translate
 * methods index into these by fixed position, so Initialize, or deserialization filling the same
 * lists, must come first. Translate() starts from a deep copy of Basis and patches fixed byte
 * offsets, and Translate(rawData) reads the same offsets back, so every offset used in one must
 * match the other.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC.AZRFront
{
    public class AZRFront_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications
    {
        // Publiczne

        private List<LED> leds;
        /// <summary>
        /// Filled by Initialize with 32 entries. Both Translate methods index LEDs[0..31] directly,
        /// so a shorter list throws and entries past 31 are never written.
        /// </summary>
        public List<LED> LEDs
        {
            get { return leds; }
            set {
                SetProperty(ref leds, value);
            }
        }

        /// <summary>
        /// Four columns of eight LEDs. The same LED objects also sit in LEDs, so a change made
        /// through either list shows in both.
        /// </summary>
        private List<LEDGroup> ledGroups;
        public List<LEDGroup> LEDGroups
        {
            get { return ledGroups; }
            set {
                SetProperty(ref ledGroups, value);
            }
        }

        /// <summary>
        /// Thirteen labels set by Initialize, each written as 4 bytes.
        /// </summary>
        private List<ScreenLabel> switchLabels;
        public List<ScreenLabel> SwitchLabels
        {
            get { return switchLabels; }
            set {
                SetProperty(ref switchLabels, value);
            }
        }

        /// <summary>
        /// Eight labels set by Initialize. The read path takes exactly two 16-byte rows (32 bytes)
        /// for them, so the count must stay 8 for the switch labels to line up.
        /// </summary>
        private List<ScreenLabel> supplyLabels;
        public List<ScreenLabel> SupplyLabels
        {
            get { return supplyLabels; }
            set {
                SetProperty(ref supplyLabels, value);
            }
        }

        private short levelOnePassword;
        /// <summary>
        /// The setter clamps to 0..9999, so the value always fits the two bytes Translate writes;
        /// for example 12000 is stored as 9999 and -5 as 0.
        /// </summary>
        public short LevelOnePassword
        {
            get { return levelOnePassword; }
            set
            {
                if (value < 0)
                    SetProperty(ref levelOnePassword, 0);

                else if (value > 9999)
                    SetProperty(ref levelOnePassword, 9999);

                else
                    SetProperty(ref levelOnePassword, value);
            }
        }


        private short levelTwoPassword;
        /// <summary>
        /// Same 0..9999 clamp as LevelOnePassword; written to bytes 6 and 7 of half-page 2.
        /// </summary>
        public short LevelTwoPassword
        {
            get { return levelTwoPassword; }
            set
            {
                if (value < 0)
                    SetProperty(ref levelTwoPassword, 0);

                else if (value > 9999)
                    SetProperty(ref levelTwoPassword, 9999);

                else
                    SetProperty(ref levelTwoPassword, value);
            }
        }

        private FRONTPANEL_DEFAULT_ACCESS_LEVEL defaultAccessLevel;
        public FRONTPANEL_DEFAULT_ACCESS_LEVEL DefaultAccessLevel
        {
            get {
                return defaultAccessLevel;
            }
            set {
                SetProperty(ref defaultAccessLevel, value);
            }
        }
        /// <summary>
        /// Starts as TWO_INPUTS whichever constructor runs; written to byte 2 of half-page 2.
        /// </summary>
        private FRONTPANEL_SCHEMATICS schematics = FRONTPANEL_SCHEMATICS.TWO_INPUTS;
        public FRONTPANEL_SCHEMATICS Schematics
        {
            get { return schematics; }
            set
            {
                SetProperty(ref schematics, value);
            }
        }

        /// <summary>
        /// Starts as TWO_INPUTS_CLUTCH; written to byte 3 of half-page 2.
        /// </summary>
        private FRONTPANEL_CONFIG config = FRONTPANEL_CONFIG.TWO_INPUTS_CLUTCH;
        public FRONTPANEL_CONFIG Config
        {
            get { return config; }
            set
            {
                SetProperty(ref config, value);
            }
        }

        private FRONTPANEL_LANGUAGE language;
        public FRONTPANEL_LANGUAGE Language
        {
            get { return language; }
            set
            {
                SetProperty(ref language, value);
            }
        }


        private byte maxAIPage;

        /// <summary>
        /// One-based page count, stored one lower in the bytes (see Translate).
        /// </summary>
        public byte MaxAIPage
        {
            get { return maxAIPage; }
            set
            {
                SetProperty(ref maxAIPage, value);
            }
        }

        private byte maxDIPage;
        public byte MaxDIPage
        {
            get { return maxDIPage; }
            set
            {
                SetProperty(ref maxDIPage, value);
            }
        }

        private byte maxDOPage;
        public byte MaxDOPage
        {
            get { return maxDOPage; }
            set
            {
                SetProperty(ref maxDOPage, value);
            }
        }

        /// <summary>
        /// Parameterless constructor marked for Json.NET to use when deserializing; it is private,
        /// so other code goes through the public constructor.
        /// </summary>
        [JsonConstructor]
        private AZRFront_Model() { }

        public AZRFront_Model(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent) { }

        /// <summary>
        /// Runs the base setup first, then builds the default labels and the 32 LEDs. Calling it
        /// again replaces all these lists and discards any label or LED settings already made.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            SupplyLabels = new List<ScreenLabel>();
            SwitchLabels = new List<ScreenLabel>();

            // Supply labels default to A to H, and their order here is their slot order in the
            // written bytes.
            SupplyLabels.Add(new ScreenLabel("A"));
            SupplyLabels.Add(new ScreenLabel("B"));
            SupplyLabels.Add(new ScreenLabel("C"));
            SupplyLabels.Add(new ScreenLabel("D"));
            SupplyLabels.Add(new ScreenLabel("E"));
            SupplyLabels.Add(new ScreenLabel("F"));
            SupplyLabels.Add(new ScreenLabel("G"));
            SupplyLabels.Add(new ScreenLabel("H"));
            // Switch labels are A to H, then S, S1A, S2A, S1B and S2B: 13 in total, giving 52
            // bytes when written.
            SwitchLabels.Add(new ScreenLabel("A"));
            SwitchLabels.Add(new ScreenLabel("B"));
            SwitchLabels.Add(new ScreenLabel("C"));
            SwitchLabels.Add(new ScreenLabel("D"));
            SwitchLabels.Add(new ScreenLabel("E"));
            SwitchLabels.Add(new ScreenLabel("F"));
            SwitchLabels.Add(new ScreenLabel("G"));
            SwitchLabels.Add(new ScreenLabel("H"));
            SwitchLabels.Add(new ScreenLabel("S"));
            SwitchLabels.Add(new ScreenLabel("S1A"));
            SwitchLabels.Add(new ScreenLabel("S2A"));
            SwitchLabels.Add(new ScreenLabel("S1B"));
            SwitchLabels.Add(new ScreenLabel("S2B"));

            LEDGroups = new List<LEDGroup>() {
                new LEDGroup("Kolumna 1"),
                new LEDGroup("Kolumna 2"),
                new LEDGroup("Kolumna 3"),
                new LEDGroup("Kolumna 4")
            };
            LEDs = new List<LED>();

            // LED i goes to column i / 8, so LEDs 0..7 fill column 0 and LED 31 lands in column 3.
            // Names are one-based, "Led 1" to "Led 32".
            for (int i = 0; i < 32; i++)
            {
                LED led = new LED() { Name = $"Led {i + 1}" };

                LEDs.Add(led);
                LEDGroups[i / 8].LEDs.Add(led);
            }
        }

        /// <summary>
        /// Builds the half-page list to send. It copies Basis, overwrites fixed bytes with
        /// settings, LED data and labels, and leaves every other byte as Basis had it. It also
        /// replaces ServiceStrategy on each call.
        /// </summary>
        public override List<byte[]> Translate()
        {
            ServiceStrategy = new StandardServiceStrategy();

            // Deep copy, so patching bytes does not change Basis itself.
            List<byte[]> output = Cloner.DeepClone(Basis);
            // Collects two bytes from each LED (32 × 2 = 64) before they are spread over
            // half-pages 36 onward.
            byte[] passwordsBuf = new byte[64];

            output[2][1] = (byte)Language;
            output[2][2] = (byte)Schematics;
            output[2][3] = (byte)Config;
            // Bytes come in BitConverter's order. Translate(rawData) reads them with
            // BitConverter.ToInt16 in the same order, so the pair round-trips.
            byte[] buf = BitConverter.GetBytes(LevelOnePassword);
            output[2][4] = buf[0];
            output[2][5] = buf[1];

            buf = BitConverter.GetBytes(LevelTwoPassword);
            output[2][6] = buf[0];
            output[2][7] = buf[1];

            // Stored as count minus one, with 0 kept at 0 instead of wrapping. So 3 is written as
            // 2, and both 0 and 1 as 0. Reading adds 1 back, so 0 returns as 1.
            output[2][8] = (byte)(MaxAIPage > 0 ? MaxAIPage - 1 : 0);
            output[2][9] = (byte)(MaxDIPage > 0 ? MaxDIPage - 1 : 0);
            output[2][10] = (byte)(MaxDOPage > 0 ? MaxDOPage - 1 : 0);
            output[2][11] = (byte)DefaultAccessLevel;

            for (int i = 0; i < 32; i++)
            {
                // Each LED returns at least 18 bytes. Bytes 0..14 go to its own half-page (4 + i)
                // after byte 0, bytes 15..16 go to the shared password buffer, and bits 0..2 of
                // byte 17 go to three bitmaps.
                var buffer = LEDs[i].TranslateLogicPoints();
                Array.Copy(buffer, 0, output[i + 4], 1, 15);
                Array.Copy(buffer, 15, passwordsBuf, i * 2, 2);
                // One bit per LED, at byte i / 8 + offset, bit i % 8. LED 10, for example, sets
                // bit 2 of byte 2 in the first bitmap, bit 2 of byte 10 in the second and bit 2 of
                // byte 3 in the last half-page.
                output[NumConfigurationHalfPages - 2][i / 8 + 1].ToggleBit(i % 8, BitUtils.IsBitSet(buffer[17], 0));
                output[NumConfigurationHalfPages - 2][i / 8 + 9].ToggleBit(i % 8, BitUtils.IsBitSet(buffer[17], 1));
                output[NumConfigurationHalfPages - 1][i / 8 + 2].ToggleBit(i % 8, BitUtils.IsBitSet(buffer[17], 2));
            }

            // Spreads the 64 password bytes 15 per half-page, after byte 0. Bytes 0..14 go to
            // half-page 36, bytes 15..29 to 37, and so on, with byte 63 landing in half-page 40 at
            // position 4.
            for (int i = 0; i < 8 * 8; i++)
            {
                output[i / 15 + 36][i % 15 + 1] = passwordsBuf[i];
            }

            // The 36 label half-pages start at NumConfigurationHalfPages. Every ninth (i = 0, 9,
            // 18, 27) holds a column label, and the eight after it hold that column's LED headers.
            // For i = 10, i - (i / 9 + 1) = 8, the first LED of column 1; i = 35 gives LED 31.
            for (int i = 0; i < 36; i++)
            {
                if ((i % 9) != 0)
                {
                    StandardLabelTranslator.TranslateCopy(LEDs[i - (i / 9 + 1)].Header, 16, 1, output[NumConfigurationHalfPages + i]);
                }
                else
                {
                    StandardLabelTranslator.TranslateCopy(LEDGroups[i / 9].Label, 16, 1, output[NumConfigurationHalfPages + i]);
                }
            }

            // Each supply and switch label becomes 4 bytes: 8 supply labels, then 13 switch
            // labels, give 84 bytes.
            List<byte[]> temp = new List<byte[]>();
            for (int i = 0; i < SupplyLabels.Count; i++)
            {
                temp.Add(new byte[4]);
                StandardLabelTranslator.TranslateCopy(SupplyLabels[i].Label, 4, 0, temp.Last());
            }

            for (int i = 0; i < SwitchLabels.Count; i++)
            {
                temp.Add(new byte[4]);
                StandardLabelTranslator.TranslateCopy(SwitchLabels[i].Label, 4, 0, temp.Last());
            }

            var res = temp.SelectMany(i => i).ToArray();

            // Packs the bytes 16 per half-page from 170, after byte 0. The 32 supply bytes fill
            // 170 and 171, and the 52 switch bytes fill 172 to 175, with byte 83 at position 4 of
            // 175.
            for (int i = 0; i < res.Length; i++)
            {
                output[170 + i / 16][i % 16 + 1] = res[i];
            }

            // The model's own header is split over half-pages 176 and 177.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, output[176], output[177]);

            return output;
        }

        /// <summary>
        /// Reverse of Translate(): runs the base reading, then fills this model's settings, LED
        /// data and labels from the same offsets. The lists built by Initialize must already exist.
        /// </summary>
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            Language = (FRONTPANEL_LANGUAGE)rawData[2][1];
            Schematics = (FRONTPANEL_SCHEMATICS)rawData[2][2];
            Config = (FRONTPANEL_CONFIG)rawData[2][3];
            // Goes through the setter, so a stored value above 9999 or below 0 reads back clamped.
            LevelOnePassword = BitConverter.ToInt16(new byte[] { rawData[2][4], rawData[2][5] }, 0);
            LevelTwoPassword = BitConverter.ToInt16(new byte[] { rawData[2][6], rawData[2][7] }, 0);
            DefaultAccessLevel = (FRONTPANEL_DEFAULT_ACCESS_LEVEL)rawData[2][11];

            // Adds back the one removed on write. The sum is cast to byte, so a stored 255 becomes
            // 0.
            MaxAIPage = (byte)(rawData[2][8] + 1);
            MaxDIPage = (byte)(rawData[2][9] + 1);
            MaxDOPage = (byte)(rawData[2][10] + 1);

            // Half-pages 36..41 without their byte 0 give 90 bytes, of which only the first 64 are
            // used, two per LED.
            var passwordsRaw = rawData.Skip(36).Take(6).Select(x => x.Skip(1).Take(15)).SelectMany(x => x).ToArray();

            for (int i = 0; i < 32; i++)
            {
                // Rebuilds the 18-byte layout that TranslateLogicPoints() returned on write: 15
                // bytes, 2 password bytes, then the three flag bits in byte 17.
                byte[] newLogicPoints = new byte[18];
                Array.Copy(rawData[i + 4], 1, newLogicPoints, 0, 15);
                Array.Copy(passwordsRaw, i * 2, newLogicPoints, 15, 2);
                newLogicPoints[17].ToggleBit(0, BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 2][i / 8 + 1], i % 8));
                newLogicPoints[17].ToggleBit(1, BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 2][i / 8 + 9], i % 8));
                newLogicPoints[17].ToggleBit(2, BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 1][i / 8 + 2], i % 8));

                LEDs[i].TranslateLogicPoints(newLogicPoints);
            }

            for (int i = 0; i < 36; i++)
            {
                if ((i % 9) != 0)
                {
                    // Same slot mapping as on write: a column label at every ninth half-page, LED
                    // headers in between.
                    LEDs[i - (i / 9 + 1)].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16, 1);
                }
                else
                {
                    LEDGroups[i / 9].Label = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16, 1);
                }
            }
            // Supply labels take exactly the rows 170 and 171. Switch labels take rows 172..175,
            // 64 bytes of which 52 are used for the 13 labels.
            var suppliesRaw = CollectionUtils.ConcatArrays(
                rawData[170].Skip(1).Take(16).ToArray(),
                rawData[171].Skip(1).Take(16).ToArray()
                );

            var switchesRaw = CollectionUtils.ConcatArrays(
                rawData[172].Skip(1).Take(16).ToArray(),
                rawData[173].Skip(1).Take(16).ToArray(),
                rawData[174].Skip(1).Take(16).ToArray(),
                rawData[175].Skip(1).Take(16).ToArray());

            for (int i = 0; i < SwitchLabels.Count; i++)
            {
                SwitchLabels[i].Label = StandardLabelTranslator.Translate(switchesRaw, 4, i * 4);
            }

            for (int i = 0; i < SupplyLabels.Count; i++)
            {
                SupplyLabels[i].Label = StandardLabelTranslator.Translate(suppliesRaw, 4, i * 4);
            }
            // Header read from 176 and 177, matching the write.
            Header = StandardLabelTranslator.Translate(rawData[176], rawData[177], 16, 1);
        }

        /// <summary>
        /// Hands out the LED list itself as the logic point users, so callers work on the live LED
        /// objects.
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return LEDs;
        }
    }
}
