/*
 * Models a front panel's configuration and converts it to and from a list of byte pages.
 * Initialize must run first. It builds the 16 LEDs, the two LED groups, eight supply labels and
 * thirteen switch labels, and sets the IO strategies and paging values. Both Translate methods
 * index into those lists. Translate() clones Basis and writes the settings into page 2, LED logic
 * points into pages 4–19, negation bits into 36–38, colour bits into 132–133, and text labels from
 * page 134 on and into 170–177. Translate(rawData) reads the same positions back after the base
 * class has read its part.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete
{
    /// <summary>
    /// Lokalni panel czlonu zaplecza
    /// </summary>
    public class ATS3Front_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications, IHasAdditionalLabels
    {
        #region private fields
        /// <summary>
        /// First page of the per-LED header labels. LED i goes to page 134 + i, so with 16 LEDs the
        /// two group labels follow on pages 150 and 151.
        /// </summary>
        const int LABELS_START_PAGE = 134;

        private List<LED> leds;
        private List<LEDGroup> ledGroups;
        private List<ScreenLabel> switchLabels;
        private List<ScreenLabel> supplyLabels;
        private short levelOnePassword;
        private short levelTwoPassword;
        private FRONTPANEL_DEFAULT_ACCESS_LEVEL defaultAccessLevel;
        private FRONTPANEL_LANGUAGE language;
        private FRONTPANEL_SCHEMATICS schematics;
        private FRONTPANEL_CONFIG config;
        private byte maxAIPage;
        private byte maxDIPage;
        private byte maxDOPage;
        #endregion

        public List<LED> LEDs
        {
            get => leds;
            set => SetProperty(ref leds, value);
        }

        public List<LEDGroup> LEDGroups
        {
            get => ledGroups;
            set => SetProperty(ref ledGroups, value);
        }

        /// <summary>
        /// Lista etykiet przelacznikow
        /// </summary>
        public List<ScreenLabel> SwitchLabels
        {
            get => switchLabels;
            set => SetProperty(ref switchLabels, value);
        }

        /// <summary>
        /// Lista etykiet znakow zasilajacych
        /// </summary>
        public List<ScreenLabel> SupplyLabels
        {
            get => supplyLabels;
            set => SetProperty(ref supplyLabels, value);
        }

        /// <summary>
        /// Haslo poziomu 1
        /// </summary>
        public Int16 LevelOnePassword
        {
            get => levelOnePassword;
            set
            {
                // Out-of-range values are clamped to 0–9999, not rejected: 12000 is stored as 9999
                // and -5 as 0. Translate(rawData) also goes through this setter, so values read
                // from raw pages are clamped the same way.
                if (value < 0)
                    SetProperty(ref levelOnePassword, 0);
                else if (value > 9999)
                    SetProperty(ref levelOnePassword, 9999);
                else
                    SetProperty(ref levelOnePassword, value);
            }
        }

        /// <summary>
        /// Haslo poziomu 2
        /// </summary>
        public Int16 LevelTwoPassword
        {
            get => levelTwoPassword;
            set
            {
                // Uses the same 0–9999 clamping as LevelOnePassword.
                if (value < 0)
                    SetProperty(ref levelTwoPassword, 0);
                else if (value > 9999)
                    SetProperty(ref levelTwoPassword, 9999);
                else
                    SetProperty(ref levelTwoPassword, value);
            }
        }

        /// <summary>
        /// Domyslny poziom dostepu
        /// </summary>
        public FRONTPANEL_DEFAULT_ACCESS_LEVEL DefaultAccessLevel
        {
            get => defaultAccessLevel;
            set => SetProperty(ref defaultAccessLevel, value);
        }

        /// <summary>
        /// Jezyk panelu
        /// </summary>
        public FRONTPANEL_LANGUAGE Language
        {
            get => language;
            set => SetProperty(ref language, value);
        }

        /// <summary>
        /// Ilosc stron schematu
        /// </summary>
        public FRONTPANEL_SCHEMATICS Schematics
        {
            get => schematics;
            set => SetProperty(ref schematics, value);
        }

        /// <summary>
        /// Konfiguracja panelu
        /// </summary>
        public FRONTPANEL_CONFIG Config
        {
            get => config;
            set => SetProperty(ref config, value);
        }

        /// <summary>
        /// Maksymalna strona wejsc analogowych
        /// </summary>
        public byte MaxAIPage
        {
            get => maxAIPage;
            set => SetProperty(ref maxAIPage, value);
        }

        /// <summary>
        /// Maksymalna strona wejsc cyfrowych
        /// </summary>
        public byte MaxDIPage
        {
            get => maxDIPage;
            set => SetProperty(ref maxDIPage, value);
        }

        /// <summary>
        /// Maksymalna strona wyjsc cyfrowych
        /// </summary>
        public byte MaxDOPage
        {
            get => maxDOPage;
            set => SetProperty(ref maxDOPage, value);
        }
        /// <summary>
        /// Only Initialize reads this flag, to choose which LEDs go into each group. Changing it
        /// afterwards does not regroup the LEDs until Initialize runs again.
        /// </summary>
        public bool HasLcd
        {
            get => hasLcd;
            set => SetProperty(ref hasLcd, value);
        }

        /// <summary>
        /// Defaults to true, so a panel built by the constructor gets the LCD grouping unless this
        /// is set to false before Initialize.
        /// </summary>
        private bool hasLcd = true;

        /// <summary>
        /// Used by Json.NET. It creates no lists itself, so the LED and label lists come from the
        /// serialized properties.
        /// </summary>
        [JsonConstructor]
        private ATS3Front_Model()
        {
        }

        public ATS3Front_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // Supply labels get eight defaults, A–H. Switch labels get thirteen: A–H, S, S1A, S2A,
            // S1B and S2B. Translate packs each label into a four-byte slot.
            this.SupplyLabels = new List<ScreenLabel>();
            this.SwitchLabels = new List<ScreenLabel>();
            this.SupplyLabels.Add(new ScreenLabel("A"));
            this.SupplyLabels.Add(new ScreenLabel("B"));
            this.SupplyLabels.Add(new ScreenLabel("C"));
            this.SupplyLabels.Add(new ScreenLabel("D"));
            this.SupplyLabels.Add(new ScreenLabel("E"));
            this.SupplyLabels.Add(new ScreenLabel("F"));
            this.SupplyLabels.Add(new ScreenLabel("G"));
            this.SupplyLabels.Add(new ScreenLabel("H"));
            this.SwitchLabels.Add(new ScreenLabel("A"));
            this.SwitchLabels.Add(new ScreenLabel("B"));
            this.SwitchLabels.Add(new ScreenLabel("C"));
            this.SwitchLabels.Add(new ScreenLabel("D"));
            this.SwitchLabels.Add(new ScreenLabel("E"));
            this.SwitchLabels.Add(new ScreenLabel("F"));
            this.SwitchLabels.Add(new ScreenLabel("G"));
            this.SwitchLabels.Add(new ScreenLabel("H"));
            this.SwitchLabels.Add(new ScreenLabel("S"));
            this.SwitchLabels.Add(new ScreenLabel("S1A"));
            this.SwitchLabels.Add(new ScreenLabel("S2A"));
            this.SwitchLabels.Add(new ScreenLabel("S1B"));
            this.SwitchLabels.Add(new ScreenLabel("S2B"));
            this.LEDGroups = new List<LEDGroup>() { new LEDGroup("Kolumna 1"), new LEDGroup("Kolumna 2") };
            // Creates 16 LEDs named Led 1 to Led 16. This count drives pages 4–19, the 32 negation
            // bytes spread over pages 36–38 and the label pages from 134.
            this.LEDs = new List<LED>(Enumerable.Range(0, 16).Select(x => new LED() { Name = $"Led {(x + 1)}" }).ToList());
            // With an LCD, the first group takes LEDs 5–8 (indices 4–7) and the second takes LEDs
            // 13–16. Without one, they take LEDs 1–8 and 9–16.
            this.LEDGroups[0].LEDs = new SafeObservableCollection<LED>(this.HasLcd ? this.LEDs.Skip(4).Take(4) : this.LEDs.Take(8));
            this.LEDGroups[1].LEDs = new SafeObservableCollection<LED>(this.HasLcd ? this.LEDs.Skip(12).Take(4) : this.LEDs.Skip(8).Take(8));
            this.FetcherStrategy = new SingleProcessorFrontPanelFetcherStrategy();
            this.WriterStrategy = new SingleProcessorFrontPanelWriterStrategy();
            this.NumConfigurationHalfPages = LABELS_START_PAGE;
            this.LabelCount = 45;
        }

        #region inherited methods

        /// <summary>
        /// Builds the pages from a deep clone of Basis, so bytes not written here keep their Basis
        /// values and Basis itself stays unchanged. Writes into a page start at index 1 or later,
        /// leaving index 0 untouched.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> ba = this.Basis.DeepClone();

            #region 2

            ba[2][1] = (byte)this.Language;
            ba[2][2] = (byte)this.Schematics;
            ba[2][3] = (byte)this.Config;
            // Each password is split into two bytes in the machine's byte order. On a
            // little-endian host, 1234 (0x04D2) becomes 0xD2 then 0x04 in bytes 4 and 5.
            byte[] shorts = BitConverter.GetBytes(this.LevelOnePassword);
            ba[2][4] = shorts[0];
            ba[2][5] = shorts[1];
            shorts = BitConverter.GetBytes(this.LevelTwoPassword);
            ba[2][6] = shorts[0];
            ba[2][7] = shorts[1];
            ba[2][8] = this.MaxAIPage;
            ba[2][9] = this.MaxDIPage;
            ba[2][10] = this.MaxDOPage;
            ba[2][11] = (byte)this.DefaultAccessLevel;

            #endregion

            #region 4-19, 36-38,132-133

            // rejestry 36-38
            byte[] logicPointsDuplications = new byte[45];
            int i = 0;
            for (; i < LEDs.Count; ++i)
            {
                // Each LED has 15 logic point slots on page 4 + i. Unused slots stay 0xFF, and
                // duplications past the fifteenth are not written.
                byte[] regNum = Enumerable.Repeat((byte)0xFF, 15).ToArray();
                byte[] regNeg = new byte[2];

                for (int j = 0; j < LEDs[i].LogicalPointDuplications.Count && j < regNum.Length; ++j)
                {
                    regNum[j] = LEDs[i].LogicalPointDuplications[j].Number;
                    // Negation flag j goes to bit j % 8 of byte j / 8, so slot 9 sets bit 1 of the
                    // second byte. The two bytes land at positions 2i and 2i+1 of the shared
                    // 45-byte buffer.
                    BitUtils.ToggleBit(ref regNeg[j / 8], j % 8, LEDs[i].LogicalPointDuplications[j].IsNegation);
                }
                Array.Copy(regNum, 0, ba[4 + i], 1, 15);
                logicPointsDuplications[i * 2] = regNeg[0];
                logicPointsDuplications[i * 2 + 1] = regNeg[1];

                // The three low bits of the colour value are spread over three bitmaps, one bit
                // per LED. For example, LED index 10 uses bit 2 of page 132 byte 2, page 132 byte
                // 10 and page 133 byte 3.
                BitUtils.ToggleBit(ref ba[132][i / 8 + 1], i % 8, BitUtils.IsBitSet((byte)LEDs[i].Color, 0));
                BitUtils.ToggleBit(ref ba[132][i / 8 + 9], i % 8, BitUtils.IsBitSet((byte)LEDs[i].Color, 1));
                BitUtils.ToggleBit(ref ba[133][i / 8 + 2], i % 8, BitUtils.IsBitSet((byte)LEDs[i].Color, 2));

                StandardLabelTranslator.TranslateCopy(this.LEDs[i].Header, 16, 1, new byte[][]{
                    ba[LABELS_START_PAGE + i]
                });
            }

            // The 45-byte buffer is split into three 15-byte chunks on pages 36–38. With 16 LEDs
            // only the first 32 bytes carry flags, and the rest stay zero.
            Array.Copy(logicPointsDuplications, 0, ba[36], 1, 15);
            Array.Copy(logicPointsDuplications, 15, ba[37], 1, 15);
            Array.Copy(logicPointsDuplications, 30, ba[38], 1, 15);

            // Group labels take the two pages right after the LED headers, so their position moves
            // with LEDs.Count.
            StandardLabelTranslator.TranslateCopy(this.LEDGroups[0].Label, 16, 1, new byte[][]{
                    ba[LABELS_START_PAGE+LEDs.Count]
                });
            StandardLabelTranslator.TranslateCopy(this.LEDGroups[1].Label, 16, 1, new byte[][]{
                    ba[LABELS_START_PAGE+(LEDs.Count+1)]
                });

            // rejestry 170-177
            byte[] supplyLabels = new byte[8 * sizeof(int)];
            // Switch labels get sixteen four-byte slots and supply labels eight. The switch loop
            // stops at its slot limit, so switch labels past the sixteenth are dropped.
            byte[] switchLabels = new byte[16 * sizeof(int)];

            // rozmieszczenie etykiet i liczb
            for (i = 0; i < SwitchLabels.Count && i * 4 < switchLabels.Length; ++i)
            {
                byte[] dstreg = new byte[4];
                StandardLabelTranslator.TranslateCopy(SwitchLabels[i].Label, 4, 0, new byte[][]{dstreg});
                Array.Copy(dstreg, 0, switchLabels, i * 4, 4);
            }
            for (i = 0; i < SupplyLabels.Count; ++i)
            {
                byte[] dstreg = new byte[4];
                StandardLabelTranslator.TranslateCopy(SupplyLabels[i].Label, 4, 0, new byte[][]{dstreg});
                Array.Copy(dstreg, 0, supplyLabels, i * 4, 4);
            }

            // Each 16-byte page holds four label slots: supply labels fill pages 170–171 and
            // switch labels fill 172–175.
            Array.Copy(supplyLabels, 0, ba[170], 1, 16);
            Array.Copy(supplyLabels, 16, ba[171], 1, 16);
            Array.Copy(switchLabels, 0, ba[172], 1, 16);
            Array.Copy(switchLabels, 16, ba[173], 1, 16);
            Array.Copy(switchLabels, 32, ba[174], 1, 16);
            Array.Copy(switchLabels, 48, ba[175], 1, 16);

            // The panel header spans two pages, 176 and 177.
            StandardLabelTranslator.TranslateCopy(this.Header, 16, 1, new byte[][]
            {
                ba[176],
                ba[177]
            });
            #endregion

            return ba;
        }

        /// <summary>
        /// Reverses Translate(): the base class reads first, then the same page positions are read
        /// into the existing lists. LEDs, LEDGroups and both label lists must therefore already
        /// exist, from Initialize or deserialization, with the expected counts.
        /// </summary>
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);
            this.Language = (FRONTPANEL_LANGUAGE)rawData[2][1];
            this.Schematics = (FRONTPANEL_SCHEMATICS)rawData[2][2];
            this.Config = (FRONTPANEL_CONFIG)rawData[2][3];
            this.LevelOnePassword = BitConverter.ToInt16(new byte[2] { rawData[2][4], rawData[2][5] }, 0);
            this.LevelTwoPassword = BitConverter.ToInt16(new byte[2] { rawData[2][6], rawData[2][7] }, 0);
            this.DefaultAccessLevel = (FRONTPANEL_DEFAULT_ACCESS_LEVEL)rawData[2][11];

            this.MaxAIPage = rawData[2][8];
            this.MaxDIPage = rawData[2][9];
            this.MaxDOPage = rawData[2][10];

            // rejestry 36-38
            byte[] logicPointsDuplications = new byte[45];
            Array.Copy(rawData[36], 1, logicPointsDuplications, 0, 15);
            Array.Copy(rawData[37], 1, logicPointsDuplications, 15, 15);
            Array.Copy(rawData[38], 1, logicPointsDuplications, 30, 15);

            int i;
            for (i = 0; i < LEDs.Count; ++i)
            {
                // Packs one LED's data into 18 bytes for TranslateLogicPoints: 15 logic point
                // numbers, its two negation bytes at 15–16 and the rebuilt colour bits at 17.
                byte[] regNum = new byte[18];
                Array.Copy(rawData[4 + i], 1, regNum, 0, 15);
                regNum[15] = logicPointsDuplications[i * 2];
                regNum[16] = logicPointsDuplications[i * 2 + 1];

                byte colors = 0;
                // Rebuilds the colour value from the same three bitmaps Translate() writes. Bit 0
                // comes from page 132 byte i/8+1, bit 1 from byte i/8+9 and bit 2 from page 133
                // byte i/8+2.
                BitUtils.ToggleBit(ref colors, 0, BitUtils.IsBitSet(rawData[132][i / 8 + 1], i % 8));
                BitUtils.ToggleBit(ref colors, 1, BitUtils.IsBitSet(rawData[132][i / 8 + 9], i % 8));
                BitUtils.ToggleBit(ref colors, 2, BitUtils.IsBitSet(rawData[133][i / 8 + 2], i % 8));
                regNum[17] = colors;

                this.LEDs[i].TranslateLogicPoints(regNum);
                this.LEDs[i].Header = StandardLabelTranslator.Translate(rawData[LABELS_START_PAGE + i], 16, 1);
            }

            this.LEDGroups[0].Label = StandardLabelTranslator.Translate(rawData[LABELS_START_PAGE + LEDs.Count], 16, 1);
            this.LEDGroups[1].Label = StandardLabelTranslator.Translate(rawData[LABELS_START_PAGE + (LEDs.Count + 1)], 16, 1);


            byte[] supplyLabels = new byte[8 * sizeof(int)];
            Array.Copy(rawData[170], 1, supplyLabels, 0, 16);
            Array.Copy(rawData[171], 1, supplyLabels, 16, 16);

            byte[] switchLabels = new byte[16 * sizeof(int)];
            Array.Copy(rawData[172], 1, switchLabels, 0, 16);
            Array.Copy(rawData[173], 1, switchLabels, 16, 16);
            Array.Copy(rawData[174], 1, switchLabels, 32, 16);
            Array.Copy(rawData[175], 1, switchLabels, 48, 16);

            // Label i is read from offset 4i, so the 13 default switch labels use the first 52 of
            // the 64 bytes.
            for (i = 0; i < this.SwitchLabels.Count; ++i)
            {
                this.SwitchLabels[i].Label = StandardLabelTranslator.Translate(switchLabels, 4, i * 4);
            }
            for (i = 0; i < this.SupplyLabels.Count; ++i)
            {
                this.SupplyLabels[i].Label = StandardLabelTranslator.Translate(supplyLabels, 4, i * 4);
            }

            // The header is read across pages 176 and 177, matching the write side.
            this.Header = StandardLabelTranslator.Translate(rawData[176], rawData[177], 16, 1);
        }

        #endregion

        #region IManagesLogicPointsDuplications implementation
        /// <summary>
        /// Each LED manages its own logic point duplications.
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers() => this.LEDs;
        #endregion

        #region IHasAdditionalLabels implementation

        /// <summary>
        /// Yields switch labels before supply labels, the order InsertAdditionalLabels expects.
        /// </summary>
        public IEnumerable<string> EnumerateAdditionalLabels()
        {
            // This could be also done with a one-liner, but would be much harder to read...
            foreach (var item in this.SwitchLabels)
                yield return item.Label;
            foreach (var item in this.SupplyLabels)
                yield return item.Label;
        }

        /// <summary>
        /// Fills switch labels first, then supply labels from the remaining entries, and returns
        /// how many were set. With 13 switch and 8 supply labels, 15 inputs set all switch labels
        /// and the first 2 supply labels and return 15. With 10 inputs the supply bound is
        /// negative, so only switch labels change.
        /// </summary>
        public int InsertAdditionalLabels(IEnumerable<string> labels)
        {
            string[] _labels = labels.ToArray();
            int inserted = 0;
            for (int i = 0; i < this.SwitchLabels.Count && i < _labels.Length; i++)
            {
                this.SwitchLabels[i].Label = _labels[i];
                inserted++;
            }

            for (int i = 0; i < this.SupplyLabels.Count && i < (_labels.Length - this.SwitchLabels.Count); i++)
            {
                this.SupplyLabels[i].Label = _labels[i + this.SwitchLabels.Count];
                inserted++;
            }

            return inserted;
        }

        #endregion
    }
}
