/*
 * Models a front panel with 64 LEDs in eight groups of eight and maps it to and from a list of
 * byte pages. Initialize builds those lists, and both Translate overloads index LEDs 0–63 and
 * groups 0–7 directly, so they expect lists of that size. Writing deep-clones Basis and overlays
 * per-LED track duplications, a negation bitmap, three colour bitmaps and the text labels. Reading
 * decodes the same places back onto the existing LED objects. GetLogicPointManagers exposes the
 * LEDs as the duplication users.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLC.Concrete
{
    public class SC64Front_Model : ConfigurationObject, IHasLEDs, IManagesLogicPointsDuplications
    {
        [JsonConstructor] private SC64Front_Model() : base() { }

        public SC64Front_Model(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        private List<LED> leds;
        private List<LEDGroup> ledGroups;


        public List<LED> LEDs { get { return leds; } set { SetProperty(ref leds, value); } }
        public List<LEDGroup> LEDGroups { get { return ledGroups; } set { SetProperty(ref ledGroups, value); } }


        public override void Initialize()
        {
            base.Initialize();

            ServiceStrategy = new StandardServiceStrategy();
            LEDGroups = new List<LEDGroup> { new LEDGroup("Kolumna 1"), new LEDGroup("Kolumna 2"), new LEDGroup("Kolumna 3"), new LEDGroup("Kolumna 4"), new LEDGroup("Kolumna 5"), new LEDGroup("Kolumna 6"), new LEDGroup("Kolumna 7"), new LEDGroup("Kolumna 8") };
            LEDs = new List<LED>();

            for (int i = 0; i < 64; i++)
            {
                var led = new LED()
                {
                    Parent = this,
                    UsesTrackDuplication = true,
                    Name = $"Led {i + 1}"
                };

                LEDs.Add(led);
                // LED i joins group i/8, so LEDs 0–7 form the first group and LED 63 belongs to
                // the last.
                LEDGroups[i / 8].LEDs.Add(led);
            }
        }

        public override List<byte[]> Translate()
        {
            var result = Basis.DeepClone();

            for (int i = 0; i < 64; i++)
            {
                var trackDuplication = LEDs[i].TranslateTrackDuplications();

                // Each LED owns two pages, i+4 and i+68, filled from byte 1 onward so byte 0 keeps
                // its Basis value.
                System.Array.Copy(trackDuplication[0], 0, result[i + 4], 1, trackDuplication[0].Length);
                System.Array.Copy(trackDuplication[1], 0, result[i + 68], 1, trackDuplication[1].Length);

                // Page 2 bytes 1–8 hold one negation bit per LED, set when any of its duplications
                // is negated; for example, LED 19 uses bit 3 of byte 3.
                BitUtils.ToggleBit(ref result[2][(i / 8) + 1], i % 8, LEDs[i].TrackSignalDuplications.Any(x => x.IsNegation));

                // Colour bits 0, 1 and 2 go to three separate bitmaps; bit 0 uses page 132 bytes
                // 1–8.
                BitUtils.ToggleBit(ref result[132][(i / 8) + 1], i % 8, BitUtils.IsBitSet((byte)LEDs[i].Color, 0));
                // The bit-1 bitmap has only bytes 9–15 of page 132, so group 7 (LEDs 56–63)
                // continues in page 133 byte 1; bit 2 then uses page 133 bytes 2–9.
                if (i / 8 < 7)
                    BitUtils.ToggleBit(ref result[132][(i / 8) + 9], i % 8, BitUtils.IsBitSet((byte)LEDs[i].Color, 1));
                else
                    BitUtils.ToggleBit(ref result[133][1], i % 8, BitUtils.IsBitSet((byte)LEDs[i].Color, 1));
                BitUtils.ToggleBit(ref result[133][(i / 8) + 2], i % 8, BitUtils.IsBitSet((byte)LEDs[i].Color, 2));
            }

            for (int i = 0; i < 64; i++)
                StandardLabelTranslator.TranslateCopy(LEDs[i].Header, 16, 1, result[NumConfigurationHalfPages + i]);

            for (int i = 0; i < 8; i++)
                StandardLabelTranslator.TranslateCopy(LEDGroups[i].Label, 16, 1, result[NumConfigurationHalfPages + i + 64]);

            StandardLabelTranslator.TranslateCopy(Header, 16, 1, result[NumConfigurationHalfPages + 72], result[NumConfigurationHalfPages + 73]);

            return result;
        }

        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);

            byte[] red = rawData[132].Skip(1).Take(8).ToArray();
            // Rebuilds the eight-byte bit-1 bitmap from the split layout the writer uses: seven
            // bytes from page 132 and the eighth from page 133 byte 1.
            byte[] green = rawData[132].Skip(9).Take(7).Concat(rawData[133].Skip(1).Take(1)).ToArray();
            byte[] yellow = rawData[133].Skip(2).Take(8).ToArray();

            for (int i = 0; i < 64; i++)
            {
                // Only byte 17 of the logic-point array is filled, carrying the three colour bits
                // in bits 0–2; the other 17 bytes stay zero.
                byte[] logicPoints = new byte[18];
                byte test = 0;
                BitUtils.ToggleBit(ref test, 0, BitUtils.IsBitSet(red[i / 8], i % 8));
                BitUtils.ToggleBit(ref test, 1, BitUtils.IsBitSet(green[i / 8], i % 8));
                BitUtils.ToggleBit(ref test, 2, BitUtils.IsBitSet(yellow[i / 8], i % 8));
                logicPoints[17] = test;

                LEDs[i].TranslateLogicPoints(logicPoints);
                LEDs[i].TranslateTrackDuplications(rawData[i + 4], rawData[i + 68]);
                // The stored bitmap has one bit per LED, so it is applied only to the first
                // duplication, and only when the page decode produced at least one.
                if (LEDs[i].TrackSignalDuplications.Count > 0)
                    LEDs[i].TrackSignalDuplications[0].IsNegation = BitUtils.IsBitSet(rawData[2][(i / 8) + 1], i % 8);
            }
            for (int i = 0; i < 64; i++)
                LEDs[i].Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i], 16, 1);

            for (int i = 0; i < 8; i++)
                LEDGroups[i].Label = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + i + 64], 16, 1);

            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 72], rawData[NumConfigurationHalfPages + 73], 16, 1);
        }

        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return LEDs;
        }
    }
}
