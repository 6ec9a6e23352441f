/*
 * Holds the settings of a front panel and converts them to and from a list of byte arrays
 * (half-pages): 32 LEDs in four columns, two access passwords, a one- or two-section layout and
 * page limits. Initialize sets the service, fetcher and writer strategies and builds the columns
 * and LEDs, which both Translate methods index by fixed position. Translate() patches a deep copy
 * of Basis at fixed offsets, and Translate(rawData) reads the same offsets back, so the two must
 * stay in step.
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
    public class ARNTFront_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications
    {
        // Publiczne

        private List<LED> leds;
        public List<LED> LEDs
        {
            get
            {
                return leds;
            }
            set
            {
                SetProperty(ref leds, value);
            }
        }

        private List<LEDGroup> ledGroups;
        public List<LEDGroup> LEDGroups
        {
            get
            {
                return ledGroups;
            }
            set
            {
                SetProperty(ref ledGroups, value);
            }
        }

        private short levelOnePassword;
        public short LevelOnePassword
        {
            get
            {
                return levelOnePassword;
            }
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
        public short LevelTwoPassword
        {
            get
            {
                return levelTwoPassword;
            }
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
            get
            {
                return defaultAccessLevel;
            }
            set
            {
                SetProperty(ref defaultAccessLevel, value);
            }
        }

        private FRONTPANEL_LANGUAGE language;
        public FRONTPANEL_LANGUAGE Language
        {
            get
            {
                return language;
            }
            set
            {
                SetProperty(ref language, value);
            }
        }

        /// <summary>
        /// Layout choice written as byte 2 of half-page 2. The Description attributes carry the
        /// display text.
        /// </summary>
        public enum SCHEMATICS : int
        {
            [Description("Jednosekcyjny")]
            SINGLE_SECTION,

            [Description("Dwusekcyjny")]
            DOUBLE_SECTION
        }

        private SCHEMATICS schematics;
        public SCHEMATICS Schematics
        {
            get
            {
                return schematics;
            }
            set
            {
                SetProperty(ref schematics, value);
            }
        }

        

        /// <summary>
        /// Starts at 1 because Translate subtracts one with no floor. Keep the value at 1 or more,
        /// since 0 would be written as 255 in the default unchecked context.
        /// </summary>
        private byte maxAIPage = 1;
        public byte MaxAIPage
        {
            get
            {
                return maxAIPage;
            }
            set
            {
                SetProperty(ref maxAIPage, value);
            }
        }

        private byte maxDIPage = 1;
        public byte MaxDIPage
        {
            get
            {
                return maxDIPage;
            }
            set
            {
                SetProperty(ref maxDIPage, value);
            }
        }

        private byte maxDOPage = 1;
        public byte MaxDOPage
        {
            get
            {
                return maxDOPage;
            }
            set
            {
                SetProperty(ref maxDOPage, value);
            }
        }

        [JsonConstructor]
        private ARNTFront_Model() { }

        public ARNTFront_Model(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent) { }

        /// <summary>
        /// Runs the base setup, then assigns this panel's service, fetcher and writer strategies
        /// and builds four columns of eight LEDs, with LED i in column i / 8. Calling it again
        /// replaces the lists and their settings.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            ServiceStrategy = new StandardServiceStrategy();
            FetcherStrategy = new MultiprocessorFrontPanelFetcherStrategy();
            WriterStrategy = new MultiprocessorFrontPanelWriterStrategy();

            LEDGroups = new List<LEDGroup>() {
                new LEDGroup("Kolumna 1"),
                new LEDGroup("Kolumna 2"),
                new LEDGroup("Kolumna 3"),
                new LEDGroup("Kolumna 4")
            };

            LEDs = new List<LED>();

            for (int i = 0; i < 32; i++)
            {
                LED led = new LED() { Name = $"Led {i + 1}" };

                LEDs.Add(led);
                LEDGroups[i / 8].LEDs.Add(led);
            }
        }

        /// <summary>
        /// Builds the half-page list to send. Bytes not written here keep their Basis values,
        /// except the two flag half-pages, which start from zero.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> output = Cloner.DeepClone(Basis);
            byte[] passwordsBuf = new byte[64];

            // Byte 3 of half-page 2 is not written and keeps its Basis value.
            output[2][1] = (byte)Language;
            output[2][2] = (byte)Schematics;

            // Two bytes in BitConverter's order, read back by ToInt16 in the same order. The
            // setter clamps keep the value in 0..9999.
            byte[] buf = BitConverter.GetBytes(LevelOnePassword);
            output[2][4] = buf[0];
            output[2][5] = buf[1];

            buf = BitConverter.GetBytes(LevelTwoPassword);
            output[2][6] = buf[0];
            output[2][7] = buf[1];

            // Stored one lower: 1 becomes 0 and 4 becomes 3. Reading adds 1 back.
            output[2][8] = (byte)(MaxAIPage - 1);
            output[2][9] = (byte)(MaxDIPage - 1);
            output[2][10] = (byte)(MaxDOPage - 1);
            output[2][11] = (byte)DefaultAccessLevel;
            // Fresh 22-byte arrays replace the Basis copies, so every bit not set below is zero.
            // Twenty-two bytes covers the highest indexes used, 12 and 5.
            output[NumConfigurationHalfPages - 2] = new byte[22];
            output[NumConfigurationHalfPages - 1] = new byte[22];

            for (int i = 0; i < 32; i++)
            {
                // Bytes 0..14 go to the LED's own half-page (4 + i) after byte 0, and bytes 15..16
                // go to the password buffer. Bits 0..2 of byte 17 each go to one bit in three
                // bitmaps, at byte i / 8 + offset, bit i % 8.
                var buffer = LEDs[i].TranslateLogicPoints();
                Array.Copy(buffer, 0, output[i + 4], 1, 15);
                Array.Copy(buffer, 15, passwordsBuf, i * 2, 2);
                output[NumConfigurationHalfPages - 2][i / 8 + 1].ToggleBit(i % 8, BitUtils.IsBitSet(buffer[17], 0));
                output[NumConfigurationHalfPages - 2][i / 8 + 9].ToggleBit(i % 8, BitUtils.IsBitSet(buffer[17], 1));
                output[NumConfigurationHalfPages - 1][i / 8 + 2].ToggleBit(i % 8, BitUtils.IsBitSet(buffer[17], 2));
            }

            // The 64 password bytes go 15 per half-page after byte 0, filling half-pages 36 to 40.
            for (int i = 0; i < 8 * 8; i++) 
            {
                output[i / 15 + 36][i % 15 + 1] = passwordsBuf[i];
            }

            // Every ninth label slot (i = 0, 9, 18, 27) holds a column label, and the following
            // eight hold that column's LED headers. For example, i = 10 maps to LED 10 - 2 = 8.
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

            // The header takes the last two label half-pages as counted by LabelCount.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, output[NumConfigurationHalfPages + LabelCount - 2], output[NumConfigurationHalfPages + LabelCount - 1]);
            return output;
        }

        /// <summary>
        /// Reverse of Translate(): base reading first, then settings, LED data and labels from the
        /// same offsets. The lists built by Initialize must exist.
        /// </summary>
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            Language = (FRONTPANEL_LANGUAGE)rawData[2][1];
            Schematics = (SCHEMATICS)rawData[2][2];
            // Goes through the clamping setter, so stored values out of range read back as 0 or
            // 9999.
            LevelOnePassword = BitConverter.ToInt16(new byte[] { rawData[2][4], rawData[2][5] }, 0);
            LevelTwoPassword = BitConverter.ToInt16(new byte[] { rawData[2][6], rawData[2][7] }, 0);
            DefaultAccessLevel = (FRONTPANEL_DEFAULT_ACCESS_LEVEL)rawData[2][11];

            // The sum is cast to byte, so a stored 255 reads back as 0.
            MaxAIPage = (byte)(rawData[2][8] + 1);
            MaxDIPage = (byte)(rawData[2][9] + 1);
            MaxDOPage = (byte)(rawData[2][10] + 1);

            // Half-pages 36..41 without their byte 0 give 90 bytes, and the first 64 supply two
            // bytes per LED.
            var passwordsRaw = rawData.Skip(36).Take(6).Select(x => x.Skip(1).Take(15)).SelectMany(x => x).ToArray();

            for (int i = 0; i < 32; i++)
            {
                // Reassembles the 18-byte layout that TranslateLogicPoints() returned on write,
                // with byte 17 rebuilt from the three bitmaps.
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
                    LEDs[i - (i / 9 + 1)].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16, 1);
                }
                else
                {
                    LEDGroups[i / 9].Label = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16, 1);
                }
            }

            // Header read from the same two label half-pages used on write.
            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + LabelCount - 2], rawData[NumConfigurationHalfPages + LabelCount - 1], 16, 1);
        }
        /// <summary>
        /// Returns the LED list itself, so callers act on the live LED objects.
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return LEDs;
        }
    }
}
