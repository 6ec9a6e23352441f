/*
 * Models a 16-LED front panel in two groups of eight and converts LED colours, track duplications
 * and labels to and from configuration half pages. Initialize must run before either Translate
 * method: it sets single-processor fetch and write strategies, builds LEDs 0 to 15 with LED i in
 * group i / 8, and sets NumConfigurationHalfPages to 134 and LabelCount to 72. Translate() writes
 * into a deep copy of Basis, and Translate(rawData) reads the same positions back.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete
{
    public class SC16Front_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications
    {
        private List<LED> leds;
        private List<LEDGroup> ledGroups;

        [Parameterizable]
        public List<LED> LEDs { get => leds; set => SetProperty(ref leds, value); }
        public List<LEDGroup> LEDGroups { get => ledGroups; set => SetProperty(ref ledGroups, value); }

        [JsonConstructor]
        private SC16Front_Model() : base() { }
        public SC16Front_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
        public override void Initialize()
        {
            base.Initialize();
            FetcherStrategy = new SingleProcessorFrontPanelFetcherStrategy();
            WriterStrategy = new SingleProcessorFrontPanelWriterStrategy();

            LEDGroups = new List<LEDGroup>()
            {
                new LEDGroup("Kolumna 1"),
                new LEDGroup("Kolumna 2")
            };
            LEDs = new List<LED>();
            for (int i = 0; i < 16; i++)
            {
                // Each LED points back to this panel and is marked to use track duplications,
                // which both Translate methods convert per LED.
                var led = new LED()
                {
                    Parent = this,
                    UsesTrackDuplication = true,
                    Name = string.Format("Led {0}", i + 1)
                };
                LEDs.Add(led);
                LEDGroups[i / 8].LEDs.Add(led);
            }

            // These are set after the base initialization, and Translate() uses them to place the
            // colour bitmaps in pages 132 and 133 and the labels from page 134 on.
            NumConfigurationHalfPages = 134;
            LabelCount = 72;
        }
        public override List<byte[]> Translate()
        {
            var rawData = Basis.DeepClone();

            for (int i = 0; i < 16; i++)
            {
                // TranslateTrackDuplications returns two arrays: the first goes to page i + 4 and
                // the second to page i + 68, both starting at byte 1.
                var trackDupData = LEDs[i].TranslateTrackDuplications();
                trackDupData[0].CopyTo(rawData[i + 4], 1);
                // Each LED gets only one negation bit, in page 2 byte i / 8 + 1, and it is set if
                // any of the LED's track duplications is negated.
                rawData[2][i / 8 + 1].ToggleBit(i % 8, LEDs[i].TrackSignalDuplications.Any(x => x.IsNegation));

                trackDupData[1].CopyTo(rawData[i + 68], 1);

                // The colour bits use the same three bitmaps as the 32-LED panel, at bit i % 8 of
                // the byte picked by i / 8.
                rawData[NumConfigurationHalfPages - 2][i / 8 + 1].ToggleBit(i % 8, ((byte)LEDs[i].Color).IsBitSet(0));
                if (i / 8 < 7)
                    rawData[NumConfigurationHalfPages - 2][i / 8 + 9].ToggleBit(i % 8, ((byte)LEDs[i].Color).IsBitSet(1));
                else
                    rawData[NumConfigurationHalfPages - 1][1].ToggleBit(i % 8, ((byte)LEDs[i].Color).IsBitSet(1));
                rawData[NumConfigurationHalfPages - 1][i / 8 + 2].ToggleBit(i % 8, ((byte)LEDs[i].Color).IsBitSet(2));
            }

            // LED headers fill pages 134 to 149, group labels fill 150 and 151, and the panel
            // header spans 152 and 153.
            for (int i = 0; i < 16; i++)
                StandardLabelTranslator.TranslateCopy(LEDs[i].Header, 16, 1, rawData[NumConfigurationHalfPages + i]);
            for (int i = 0; i < 2; i++)
                StandardLabelTranslator.TranslateCopy(LEDGroups[i].Label, 16, 1, rawData[NumConfigurationHalfPages + i + 16]);

            StandardLabelTranslator.TranslateCopy(Header, 16, 1, rawData[NumConfigurationHalfPages + 18], rawData[NumConfigurationHalfPages + 19]);
            return rawData;
        }
        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);
            //Strona 0,1 zostały zajęta jako instrukcja   
            var first8Ledstransitions = rawData[132].Skip(1).Take(8).ToArray();
            var bitAfter7 = rawData[132].Skip(9).Take(7).Concat(rawData[133].Skip(1).Take(1)).ToArray();
            var last8Leds = rawData[133].Skip(2).Take(8).ToArray();
            for (int i = 0; i < 16; i++)
            {
                // Only byte 17, which holds the colour bits, is filled, and bytes 0 to 16 stay
                // zero.
                var rawLedData = new byte[18];
                byte first17thByteStructure = 0;
                first17thByteStructure.ToggleBit(0, first8Ledstransitions[i / 8].IsBitSet(i % 8));
                first17thByteStructure.ToggleBit(1, bitAfter7[i / 8].IsBitSet(i % 8));
                first17thByteStructure.ToggleBit(2, last8Leds[i / 8].IsBitSet(i % 8));
                rawLedData[17] = first17thByteStructure;

                LEDs[i].TranslateLogicPoints(rawLedData);
                LEDs[i].TranslateTrackDuplications(rawData[i + 4], rawData[i + 68]);
                // This runs after TranslateTrackDuplications has filled the list, and the single
                // stored bit goes back to the first duplication only.
                if (LEDs[i].TrackSignalDuplications.Count > 0)
                    LEDs[i].TrackSignalDuplications[0].IsNegation = rawData[2][i / 8 + 1].IsBitSet(i % 8);
            }

            for (int i = 0; i < 16; i++)
                LEDs[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16);
            for (int i = 0; i < 2; i++)
                LEDGroups[i].Label = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i + 16], 16);

            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 18], rawData[NumConfigurationHalfPages + 19], 16);
        }

        /// <summary>
        /// This returns the LED list itself as the panel's duplication users.
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return LEDs;
        }
    }
}
