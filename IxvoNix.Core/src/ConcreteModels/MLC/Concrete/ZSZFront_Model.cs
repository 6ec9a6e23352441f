/*
 * Models a front panel with 32 LEDs in four groups of eight, plus settings (language, schematic,
 * two passwords, default access level and three page counts), and maps it to and from byte pages.
 * Initialize installs the fetcher, writer and service strategies and builds the LED lists; both
 * Translate overloads then index LEDs 0–31 and groups 0–3 directly. Writing deep-clones Basis,
 * encodes settings into page 2, splits each LED's 18 logic-point bytes over three regions, and
 * interleaves group labels with LED headers. Reading reverses each step onto the existing LEDs.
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
    public class ZSZFront_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications
    {
        #region Definitions
        /// <summary>
        /// Stored as one byte in page 2, so declaration order is the stored value: H5W is 0 and H9S
        /// is 13, and reordering members changes the written bytes.
        /// </summary>
        public enum SCHEMATICS
        {
            [Description("2+2 z wyłącznikiem sekcyjnym")]
            H5W,
            [Description("2+2 z odłącznikiem sekcyjnym")]
            H5S,
            [Description("3+2 z wyłącznikiem sekcyjnym")]
            OneH5W,
            [Description("3+2 z odłącznikiem sekcyjnym")]
            OneH5S,
            [Description("2+3 z wyłącznikiem sekcyjnym")]
            H5WOne,
            [Description("2+3 z odłącznikiem sekcyjnym")]
            H5SOne,
            [Description("3+3 z wyłącznikiem sekcyjnym")]
            H7W,
            [Description("3+3 z odłącznikiem sekcyjnym")]
            H7S,
            [Description("4+3 z wyłącznikiem sekcyjnym")]
            OneH7W,
            [Description("4+3 z odłącznikiem sekcyjnym")]
            OneH7S,
            [Description("3+4 z wyłącznikiem sekcyjnym")]
            H7WOne,
            [Description("3+4 z odłącznikiem sekcyjnym")]
            H7SOne,
            [Description("4+4 z wyłącznikiem sekcyjnym")]
            H9W,
            [Description("4+4 z odłącznikiem sekcyjnym")]
            H9S,
        }
        #endregion

        #region Exposed to user properties
        private List<LED> leds;
        private List<LEDGroup> ledGroups;
        private short levelOnePassword;
        private short levelTwoPassword;
        private FRONTPANEL_DEFAULT_ACCESS_LEVEL defaultAccessLevel;
        private FRONTPANEL_LANGUAGE language;
        private SCHEMATICS schematics;


        public List<LED> LEDs { get { return leds; } set { SetProperty(ref leds, value); } }
        public List<LEDGroup> LEDGroups { get { return ledGroups; } set { SetProperty(ref ledGroups, value); } }
        /// <summary>
        /// Both passwords are clamped to 0–9999 on every assignment, including values decoded from
        /// raw data.
        /// </summary>
        public short LevelOnePassword { get { return levelOnePassword; } set { if (value < 0) SetProperty(ref levelOnePassword, (short)0); else if (value > 9999) SetProperty(ref levelOnePassword, (short)9999); else SetProperty(ref levelOnePassword, value); } }
        public short LevelTwoPassword { get { return levelTwoPassword; } set { if (value < 0) SetProperty(ref levelTwoPassword, (short)0); else if (value > 9999) SetProperty(ref levelTwoPassword, (short)9999); else SetProperty(ref levelTwoPassword, value); } }
        public FRONTPANEL_DEFAULT_ACCESS_LEVEL DefaultAccessLevel { get { return defaultAccessLevel; } set { SetProperty(ref defaultAccessLevel, value); } }
        public FRONTPANEL_LANGUAGE Language { get { return language; } set { SetProperty(ref language, value); } }
        public SCHEMATICS Schematics { get { return schematics; } set { SetProperty(ref schematics, value); } }
        #endregion

        [JsonConstructor]
        private ZSZFront_Model() : base() { }
        public ZSZFront_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        #region Max pages
        /// <summary>
        /// Page counts are held one-based and stored zero-based, so the default of 1 is written as
        /// 0.
        /// </summary>
        private byte maxAIPage = 1;
        private byte maxDIPage = 1;
        private byte maxDOPage = 1;

        public byte MaxAIPage { get { return maxAIPage; } set { SetProperty(ref maxAIPage, value); } }
        public byte MaxDIPage { get { return maxDIPage; } set { SetProperty(ref maxDIPage, value); } }
        public byte MaxDOPage { get { return maxDOPage; } set { SetProperty(ref maxDOPage, value); } }
        #endregion

        public override void Initialize()
        {
            base.Initialize();

            FetcherStrategy = new MultiprocessorFrontPanelFetcherStrategy();
            WriterStrategy = new MultiprocessorFrontPanelWriterStrategy();
            ServiceStrategy = new StandardServiceStrategy();

            LEDGroups = new List<LEDGroup> { new LEDGroup("Kolumna 1"), new LEDGroup("Kolumna 2"), new LEDGroup("Kolumna 3"), new LEDGroup("Kolumna 4") };
            LEDs = new List<LED>();

            for (int i = 0; i < 32; i++)
            {
                var led = new LED()
                {
                    Name = $"Led {i + 1}"
                };

                LEDs.Add(led);
                LEDGroups[i / 8].LEDs.Add(led);
            }
        }

        public override List<byte[]> Translate()
        {
            var result = Basis.DeepClone();
            byte[] translateTest = new byte[64];

            result[2][1] = (byte)Language;
            result[2][2] = (byte)Schematics;
            // Each password takes two bytes in BitConverter's machine byte order, matching the
            // ToInt16 call in the reading overload.
            byte[] tempConv = BitConverter.GetBytes(LevelOnePassword);
            result[2][4] = tempConv[0];
            result[2][5] = tempConv[1];
            tempConv = BitConverter.GetBytes(LevelTwoPassword);
            result[2][6] = tempConv[0];
            result[2][7] = tempConv[1];
            result[2][8] = (byte)(MaxAIPage - 1);
            result[2][9] = (byte)(MaxDIPage - 1);
            result[2][10] = (byte)(MaxDOPage - 1);
            result[2][11] = (byte)DefaultAccessLevel;

            // These two pages are replaced by fresh 22-byte arrays, so any Basis content there is
            // dropped and only the colour bits set below remain.
            result[NumConfigurationHalfPages - 2] = new byte[22];
            result[NumConfigurationHalfPages - 1] = new byte[22];
            for (int i = 0; i < 32; i++)
            {
                var logicPointsRawData = LEDs[i].TranslateLogicPoints();

                // Logic-point bytes 0–14 go to page i+4 from byte 1, bytes 15–16 are gathered two
                // per LED into translateTest, and byte 17 carries the three colour bits.
                System.Array.Copy(logicPointsRawData, 0, result[i + 4], 1, 15);
                System.Array.Copy(logicPointsRawData, 15, translateTest, i * 2, 2);

                // Colour bit 0 goes to page N-2 bytes 1–4, bit 1 to page N-2 bytes 9–12, and bit 2
                // to page N-1 bytes 2–5, one bit per LED; for LED 10 that is bit 2 of bytes 2, 10
                // and 3 respectively.
                BitUtils.ToggleBit(ref result[NumConfigurationHalfPages - 2][(i / 8) + 1], i % 8, BitUtils.IsBitSet(logicPointsRawData[17], 0));
                BitUtils.ToggleBit(ref result[NumConfigurationHalfPages - 2][(i / 8) + 9], i % 8, BitUtils.IsBitSet(logicPointsRawData[17], 1));
                BitUtils.ToggleBit(ref result[NumConfigurationHalfPages - 1][(i / 8) + 2], i % 8, BitUtils.IsBitSet(logicPointsRawData[17], 2));
            }
            // The 64 gathered bytes are packed 15 per page into pages 36–40 from byte 1: index 47
            // lands in page 39 byte 3, and page 40 holds only indices 60–63.
            for (int i = 0; i < 64; i++)
                result[(i / 15) + 36][(i % 15) + 1] = translateTest[i];

            // The 36 label pages form four blocks of nine: the first slot of each block is a group
            // label and the next eight are its LEDs' headers, so slot i maps to LED i-(i/9+1);
            // slot 10 is LED 8 and slot 35 is LED 31.
            for (int i = 0; i < 36; i++)
                if (i % 9 != 0)
                    StandardLabelTranslator.TranslateCopy(LEDs[i - (i / 9 + 1)].Header, 16, 1, result[NumConfigurationHalfPages + i]);
                else
                    StandardLabelTranslator.TranslateCopy(LEDGroups[i / 9].Label, 16, 1, result[NumConfigurationHalfPages + i]);

            StandardLabelTranslator.TranslateCopy(Header, 16, 1, result[NumConfigurationHalfPages + LabelCount - 2], result[NumConfigurationHalfPages + LabelCount - 1]);

            return result;
        }

        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);
            // The cast does not validate, so a byte outside the declared members yields an unnamed
            // enum value.
            Language = (FRONTPANEL_LANGUAGE)rawData[2][1];
            Schematics = (ZSZFront_Model.SCHEMATICS)rawData[2][2];
            LevelOnePassword = BitConverter.ToInt16(new byte[] { rawData[2][4], rawData[2][5] }, 0);
            LevelTwoPassword = BitConverter.ToInt16(new byte[] { rawData[2][6], rawData[2][7] }, 0);
            DefaultAccessLevel = (FRONTPANEL_DEFAULT_ACCESS_LEVEL)rawData[2][11];

            // Flattens bytes 1–15 of pages 36–41 into one array in the order the writer packed
            // them; only the first 64 bytes are used.
            var logTest = rawData.Skip(36).Take(6).Select(x => x.Skip(1).Take(15)).SelectMany(x => x).ToArray();

            // A stored 0 becomes a page count of 1, undoing the minus-one encoding.
            MaxAIPage = (byte)(rawData[2][8] + 1);
            MaxDIPage = (byte)(rawData[2][9] + 1);
            MaxDOPage = (byte)(rawData[2][10] + 1);

            for (int i = 0; i < 32; i++)
            {
                // Reassembles the 18-byte layout the writer split apart before handing it to the
                // LED.
                var logicPointArray = new byte[18];

                System.Array.Copy(rawData[i + 4], 1, logicPointArray, 0, 15);
                System.Array.Copy(logTest, i * 2, logicPointArray, 15, 2);

                byte test = 0;
                BitUtils.ToggleBit(ref test, 0, BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 2][(i / 8) + 1], i % 8));
                BitUtils.ToggleBit(ref test, 1, BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 2][(i / 8) + 9], i % 8));
                BitUtils.ToggleBit(ref test, 2, BitUtils.IsBitSet(rawData[NumConfigurationHalfPages - 1][(i / 8) + 2], i % 8));
                logicPointArray[17] = test;
                LEDs[i].TranslateLogicPoints(logicPointArray);
            }

            for (int i = 0; i < 36; i++)
                if (i % 9 != 0)
                    LEDs[(i - (i / 9 + 1))].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16, 1);
                else
                    LEDGroups[i / 9].Label = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16, 1);

            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + LabelCount - 2], rawData[NumConfigurationHalfPages + LabelCount - 1], 16, 1);
        }

        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return LEDs;
        }
    }
}
