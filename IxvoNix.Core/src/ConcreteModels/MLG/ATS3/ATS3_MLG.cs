/*
 * Converts one device's configuration between editable properties and a list of byte pages, in
 * both directions. Initialize fills the default masks, timers, power tracks, virtual module
 * counters and the four communication ports, and loads the input logic point table from the
 * database. Translate() copies the Basis page set and writes each property into fixed page, byte
 * and bit positions. Translate(raw) reads the same positions back. Both directions share the
 * _points table, the port list and the same page mapping. Initialize must run before either
 * Translate, because the lists are read by fixed index and _points is queried for its page range.
 */
using Common.Library;
using Common.Library.Attributes;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConnectionPorts.Strategies;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.IOStrategies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxvoNix.Core.ConcreteModels.MLG.ATS3
{
    /// <summary>
    /// <para>Reprezentacja danych oraz zachowań zewnętrznego blu ATS3.</para>
    /// <para>BLU ATS3 jest logicznym rozszerzeniem BLU ATS2.</para>
    /// </summary>
    public class ATS3_MLG : MLGBase, IHasTracks
    {
        /// <summary>
        /// Power tracks built by Initialize; GetTracks hands them out as TrackBase.
        /// </summary>
        private List<Track> powerTracks;
        /// <summary>
        /// Three counters in a fixed order, written to and read from bytes 1 to 3 of page 3.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<byte>> virtualModuleAmounts;
        /// <summary>
        /// Held as an enum whose numeric value is used directly as a bit number in byte 15 of page
        /// 3.
        /// </summary>
        private ALARMFUNC alarmFunc;
        /// <summary>
        /// Initialize creates 24 flags, packed eight per byte starting at byte 1 of page 50, so
        /// they fill bytes 1 to 3.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<bool>> options;
        /// <summary>
        /// Initialize creates 71 flags. Index order is not bit order: indices 67 to 70 sit in byte
        /// 8 of page 48, between indices 38 and 39.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<bool>> logicalPointsMasks;
        /// <summary>
        /// Initialize creates 22 delays. Indices 0 to 10 go to bytes 5 to 15 of page 49 and indices
        /// 11 to 21 to bytes 1 to 11 of page 51.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<int>> timerSettings;
        /// <summary>
        /// Stored unchanged in byte 15 of page 51.
        /// </summary>
        private byte cntBlZow;
        /// <summary>
        /// Stored unchanged in byte 2 of page 1.
        /// </summary>
        private byte logicVersion;
        /// <summary>
        /// Maps to bit 0 of byte 12 of page 3.
        /// </summary>
        private bool isNoLcdVersion;
        /// <summary>
        /// Lista torów energii (torów krytycznych) obsługiwanych przez BLU
        /// </summary>
        [Parameterizable]
        public List<Track> PowerTracks
        {
            get
            {
                return powerTracks;
            }
            set
            {
                // Both Translate methods index PowerTracks' sibling lists by fixed positions, so
                // any list assigned through these setters must keep the length Initialize gives
                // it.
                SetProperty(ref powerTracks, value);
            }
        }

        /// <summary>
        /// Liczba zarejestrowanych modułów wirtualnych każdego rodzaju
        /// </summary>
        public List<PrimitiveTypeBindingHelper<byte>> VirtualModuleAmounts
        {
            get
            {
                return virtualModuleAmounts;
            }
            set
            {
                // A replacement list needs at least three entries, since both Translate methods
                // read indices 0 to 2.
                SetProperty(ref virtualModuleAmounts, value);
            }
        }

        /// <summary>
        /// Zachowanie alarmowe BLU
        /// </summary>
        [Parameter(ALARMFUNC.NONE, ALARMFUNC.F6)]
        public ALARMFUNC AlarmFunc
        {
            get
            {
                return alarmFunc;
            }
            set
            {
                // Translate sets only the bit numbered (int)AlarmFunc. Translate(raw) turns the
                // lowest set bit among bits 0 to 5 back into the enum, so the numeric enum values
                // act as bit numbers.
                SetProperty(ref alarmFunc, value);
            }
        }

        /// <summary>
        /// Wybraneopcje konfigurowalne jako flagi
        /// </summary>
        public List<PrimitiveTypeBindingHelper<bool>> Options
        {
            get
            {
                return options;
            }
            set
            {
                SetProperty(ref options, value);
            }
        }

        /// <summary>
        /// Lista wartości (flag) logicznych maskujących wartości pojedynczych wejść logicznych
        /// </summary>
        public List<PrimitiveTypeBindingHelper<bool>> LogicalPointsMasks
        {
            get
            {
                return logicalPointsMasks;
            }
            set
            {
                // A replacement list needs at least 71 entries, because both Translate methods
                // address indices up to 70.
                SetProperty(ref logicalPointsMasks, value);
            }
        }

        /// <summary>
        /// Lista wartości (czasy opóźnienia) dla timerów 1-22
        /// </summary>
        public List<PrimitiveTypeBindingHelper<int>> TimerSettings
        {
            get
            {
                return timerSettings;
            }
            set
            {
                // A replacement list needs at least 22 entries, because both Translate methods
                // address indices up to 21.
                SetProperty(ref timerSettings, value);
            }
        }

        /// <summary>
        /// Liczba dwójbloków w BLU ZOW
        /// </summary>
        [Parameter(0, 255)]
        public byte CntBlZow
        {
            get
            {
                return cntBlZow;
            }
            set
            {
                // Written directly as one byte, so the full 0 to 255 range of the Parameter
                // attribute fits without conversion.
                SetProperty(ref cntBlZow, value);
            }
        }

        /// <summary>
        /// Wersja logiki urządzenia
        /// </summary>
        [Parameter(0, 255)]
        public byte LogicVersion
        {
            get
            {
                return logicVersion;
            }
            set
            {
                // Copied straight into page 1 byte 2 and read back from the same byte.
                SetProperty(ref logicVersion, value);
            }
        }
        /// <summary>
        /// Flaga wersji bezekranowej BLU
        /// </summary>
        public bool IsNoLcdVersion
        {
            get
            {
                return isNoLcdVersion;
            }
            set
            {
                // Translate writes it to bit 0 of page 3 byte 12, and Translate(raw) reads it from
                // the same bit.
                SetProperty(ref isNoLcdVersion, value);
            }
        }

        /// <summary>
        /// Runs base setup first and then replaces the defaults with this device's own lists and
        /// ports. Every list is sized here to match the fixed indices used by both Translate
        /// methods.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Marks the device as bound only through logic points.
            DeviceBindingType = BINDING_TYPE.LOGIC_POINTS_ONLY;

            TreeFetcherStrategy = new SingleprocessorLogicalTreeFetcherStrategy();

            /* Przypisanie domyślnych masek punktów logicznych. */
            LogicalPointsMasks = new List<PrimitiveTypeBindingHelper<bool>>();
            // Creates 71 flags: indices 0 to 42 and 67 to 70 map to page 48, and indices 43 to 66
            // map to page 49.
            for (int i = 0; i < 71; i++) // 71 bitów do zadeklarowania
                LogicalPointsMasks.Add(new PrimitiveTypeBindingHelper<bool>());

            /* Przypisanie domyślnych czasów dla  timerów. */
            TimerSettings = new List<PrimitiveTypeBindingHelper<int>>();
            // Creates 22 entries, split evenly between page 49 and page 51 by the Translate
            // methods.
            for (int i = 0; i < 22; i++) // 22 timery do zadeklarowania  
                TimerSettings.Add(new PrimitiveTypeBindingHelper<int>());

            /* Przypisanie domyślnych ustawień torów zasilających.*/
            PowerTracks = new List<Track>()
            {
                new Track(new ConfigurationObject("Z1", -666)
                {
                    Address = 8,                        /* Adres funkcyjny bloku ZW Virt *.*/
                    Name = "Zasilacz (Virt)"            /* Nazwa bloku podrzędnego. */
                },
                "Zasilanie 1",                          /* Domyślna nazwa toru zasilającego krytycznego */
                3),                                    /* Częstotliwość zasilania */
                new Track(new ConfigurationObject("Z2", -666)
                {
                    Address = 8,                        /* Adres funkcyjny bloku ZW Virt *.*/
                    Name = "Zasilacz (Virt)"            /* Nazwa bloku podrzędnego. */
                },
                "Zasilanie 2",                          /* Domyślna nazwa toru zasilającego krytycznego */
                2)                                    /* Częstotliwość zasilania */
            };

            /* Przypisanie domyślnych liczników virtów. */
            VirtualModuleAmounts = new List<PrimitiveTypeBindingHelper<byte>>()
            {
                new PrimitiveTypeBindingHelper<byte>(),                     /* ZWVirt */
                new PrimitiveTypeBindingHelper<byte>(),                     /* SSP Virt */
                new PrimitiveTypeBindingHelper<byte>()                      /* PP Virt */
            };

            // Each port below is flagged as sitting under a single-processor parent, matching this
            // flag.
            IsSingleProcessor = true;
            // Clearing drops any ports the base setup added. The order of the Add calls below is
            // the order of the list that both Translate methods pass to the single-processor port
            // translator.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort
            {
                Name = "Port Komunikacyjny 1 - Światłowód",
                IsUnderSingleProcessorParent = true,
            });
            CommPorts.Add(new SerialCommPort
            {
                Name = "Port Komunikacyjny 2 - RS485",
                IsUnderSingleProcessorParent = true,
            });
            CommPorts.Add(new ComboCommPort
            {
                Name = "Port Komunikacyjny 3 - ",
                IsUnderSingleProcessorParent = true,
            });
            // This is the only port in this list given a fixed physical address here.
            CommPorts.Add(new USBCommPort
            {
                Name = "Port Komunikacyjny 4 - USB",
                DevicePhysicalAddress = 0x06,
                IsUnderSingleProcessorParent = true,
            });

            // Loads the input logic point definitions keyed by this device type. The table must
            // not be empty, because both Translate methods call Max and Min on its pages, and
            // those throw on an empty sequence.
            _points = IxvoNixDatabaseConnection.ReadLogicPoints("ATS3_MLG", LOGIC_POINT_TYPE.INPUT).ToList();

            // Creates 24 option flags. Translate packs them into bytes 1 to 3 of page 50 by i / 8
            // and i % 8, so option 10 becomes bit 2 of byte 2.
            Options = new List<PrimitiveTypeBindingHelper<bool>>();
            for (int i = 0; i < 24; i++)
                Options.Add(new PrimitiveTypeBindingHelper<bool>());
        }

        /// <summary>
        /// Tablica punktów logicznych załadowana z bazy danych.
        /// </summary>
        private List<LogicPointDefinition> _points;

        /// <summary>
        /// Takes no arguments and does no setup; the lists stay null until Initialize runs.
        /// </summary>
        private ATS3_MLG()
        {

        }

        /// <summary>
        /// Passes header, ID and parent to the base constructor and does nothing else; Initialize
        /// still has to be called.
        /// </summary>
        public ATS3_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        /// <summary>
        /// Builds the outgoing pages from a deep copy of Basis, so any byte not written below keeps
        /// its template value. Basis itself is never modified.
        /// </summary>
        public override List<byte[]> Translate()
        {
            // Deep cloning keeps repeated Translate calls independent; writing into a shallow copy
            // would change the Basis template for later calls.
            List<byte[]> data = Basis.DeepClone();

            /* Zmiana ciągów passwordów oraz nr seryjnego. */
            Array.Clear(data[1], 3, 4);
            // The four bytes are zeroed first, so a shorter password is zero-padded. For example,
            // "12" sets bytes 3 and 4 and leaves bytes 5 and 6 at zero.
            Encoding.UTF8.GetBytes(LevelOnePassword, 0, LevelOnePassword.Length, data[1], 3);
            Array.Clear(data[1], 7, 4);
            // The second password uses the same scheme in bytes 7 to 10.
            Encoding.UTF8.GetBytes(LevelTwoPassword, 0, LevelTwoPassword.Length, data[1], 7);
            // Writes the hexadecimal serial number as three bytes at offsets 13 to 15.
            // Translate(raw) rebuilds it from the same bytes, so "0A1B2C" becomes 0x0A, 0x1B,
            // 0x2C.
            TALMERENUtils.GetSerialBytesFromHex(SerialNumber, data[1], 13, 3);
            data[1][2] = LogicVersion;
            // The three virtual module counters fill bytes 1, 2 and 3 of page 3, in list order.
            data[3][1] = VirtualModuleAmounts[0].Prop;
            data[3][2] = VirtualModuleAmounts[1].Prop;
            data[3][3] = VirtualModuleAmounts[2].Prop;

            /* Ustawienie wersji bezekranowej ATS3. */
            BitUtils.ToggleBit(ref data[3][12], 0, IsNoLcdVersion);

            // Zeroing the byte first leaves exactly one alarm bit set. An AlarmFunc whose numeric
            // value is 2 produces 0x04.
            data[3][15] = 0;
            BitUtils.ToggleBit(ref data[3][15], (int)AlarmFunc, true); /* Zachowanie alarmowe. */

            /* Tłumaczenie portów komunikacyjnych. */
            SingleprocessorPortsTranslatorStrategy.TranslateOut(data, CommPorts);

            /* Ustawienie masek */
            BitUtils.ToggleBit(ref data[48][1], 0, LogicalPointsMasks[0].Prop); /* Wejscia logicze BLU */
            // Page 48 byte 1 uses only bits 0 and 1. Each later byte starts again at bit 0, so a
            // flag's bit comes from this table, not from its index.
            BitUtils.ToggleBit(ref data[48][1], 1, LogicalPointsMasks[1].Prop);
            BitUtils.ToggleBit(ref data[48][2], 0, LogicalPointsMasks[2].Prop);
            BitUtils.ToggleBit(ref data[48][2], 1, LogicalPointsMasks[3].Prop);
            BitUtils.ToggleBit(ref data[48][2], 2, LogicalPointsMasks[4].Prop);
            BitUtils.ToggleBit(ref data[48][2], 3, LogicalPointsMasks[5].Prop);
            BitUtils.ToggleBit(ref data[48][2], 4, LogicalPointsMasks[6].Prop);
            BitUtils.ToggleBit(ref data[48][2], 5, LogicalPointsMasks[7].Prop);
            BitUtils.ToggleBit(ref data[48][2], 6, LogicalPointsMasks[8].Prop);
            BitUtils.ToggleBit(ref data[48][3], 0, LogicalPointsMasks[9].Prop);
            BitUtils.ToggleBit(ref data[48][3], 1, LogicalPointsMasks[10].Prop);
            BitUtils.ToggleBit(ref data[48][3], 2, LogicalPointsMasks[11].Prop);
            BitUtils.ToggleBit(ref data[48][3], 3, LogicalPointsMasks[12].Prop);
            BitUtils.ToggleBit(ref data[48][3], 4, LogicalPointsMasks[13].Prop);
            BitUtils.ToggleBit(ref data[48][3], 5, LogicalPointsMasks[14].Prop);
            // Byte 4 holds indices 15 to 20 in bits 0 to 5, mirroring the six-bit layout of byte
            // 3.
            BitUtils.ToggleBit(ref data[48][4], 0, LogicalPointsMasks[15].Prop);
            BitUtils.ToggleBit(ref data[48][4], 1, LogicalPointsMasks[16].Prop);
            BitUtils.ToggleBit(ref data[48][4], 2, LogicalPointsMasks[17].Prop);
            BitUtils.ToggleBit(ref data[48][4], 3, LogicalPointsMasks[18].Prop);
            BitUtils.ToggleBit(ref data[48][4], 4, LogicalPointsMasks[19].Prop);
            BitUtils.ToggleBit(ref data[48][4], 5, LogicalPointsMasks[20].Prop);
            BitUtils.ToggleBit(ref data[48][5], 0, LogicalPointsMasks[21].Prop);
            BitUtils.ToggleBit(ref data[48][5], 1, LogicalPointsMasks[22].Prop);
            BitUtils.ToggleBit(ref data[48][5], 2, LogicalPointsMasks[23].Prop);
            BitUtils.ToggleBit(ref data[48][5], 3, LogicalPointsMasks[24].Prop);
            BitUtils.ToggleBit(ref data[48][5], 4, LogicalPointsMasks[25].Prop);
            BitUtils.ToggleBit(ref data[48][5], 5, LogicalPointsMasks[26].Prop);
            BitUtils.ToggleBit(ref data[48][5], 6, LogicalPointsMasks[27].Prop);
            BitUtils.ToggleBit(ref data[48][5], 7, LogicalPointsMasks[28].Prop);
            // Byte 6 carries only index 29, and byte 7 then uses all eight bits for indices 30 to
            // 37.
            BitUtils.ToggleBit(ref data[48][6], 0, LogicalPointsMasks[29].Prop);
            BitUtils.ToggleBit(ref data[48][7], 0, LogicalPointsMasks[30].Prop);
            BitUtils.ToggleBit(ref data[48][7], 1, LogicalPointsMasks[31].Prop);
            BitUtils.ToggleBit(ref data[48][7], 2, LogicalPointsMasks[32].Prop);
            BitUtils.ToggleBit(ref data[48][7], 3, LogicalPointsMasks[33].Prop);
            BitUtils.ToggleBit(ref data[48][7], 4, LogicalPointsMasks[34].Prop);
            BitUtils.ToggleBit(ref data[48][7], 5, LogicalPointsMasks[35].Prop);
            BitUtils.ToggleBit(ref data[48][7], 6, LogicalPointsMasks[36].Prop);
            BitUtils.ToggleBit(ref data[48][7], 7, LogicalPointsMasks[37].Prop);
            BitUtils.ToggleBit(ref data[48][8], 0, LogicalPointsMasks[38].Prop);
            // Indices 67 to 70 take bits 1 to 4 of byte 8 after index 38. Because of this, page
            // order skips from 38 to 67 and back to 39.
            BitUtils.ToggleBit(ref data[48][8], 1, LogicalPointsMasks[67].Prop); /* Nowe maski po aktualizacji */
            BitUtils.ToggleBit(ref data[48][8], 2, LogicalPointsMasks[68].Prop);
            BitUtils.ToggleBit(ref data[48][8], 3, LogicalPointsMasks[69].Prop);
            BitUtils.ToggleBit(ref data[48][8], 4, LogicalPointsMasks[70].Prop);
            // Byte 9 holds indices 39 to 42 in bits 0 to 3, ending the input masks on page 48.
            BitUtils.ToggleBit(ref data[48][9], 0, LogicalPointsMasks[39].Prop);
            BitUtils.ToggleBit(ref data[48][9], 1, LogicalPointsMasks[40].Prop);
            BitUtils.ToggleBit(ref data[48][9], 2, LogicalPointsMasks[41].Prop);
            BitUtils.ToggleBit(ref data[48][9], 3, LogicalPointsMasks[42].Prop);
            // Output masks start on page 49, with six bits per byte across bytes 1 to 4 for
            // indices 43 to 66.
            BitUtils.ToggleBit(ref data[49][1], 0, LogicalPointsMasks[43].Prop); /* Wyjścia logiczne BLU */
            BitUtils.ToggleBit(ref data[49][1], 1, LogicalPointsMasks[44].Prop);
            BitUtils.ToggleBit(ref data[49][1], 2, LogicalPointsMasks[45].Prop);
            BitUtils.ToggleBit(ref data[49][1], 3, LogicalPointsMasks[46].Prop);
            BitUtils.ToggleBit(ref data[49][1], 4, LogicalPointsMasks[47].Prop);
            BitUtils.ToggleBit(ref data[49][1], 5, LogicalPointsMasks[48].Prop);
            BitUtils.ToggleBit(ref data[49][2], 0, LogicalPointsMasks[49].Prop);
            BitUtils.ToggleBit(ref data[49][2], 1, LogicalPointsMasks[50].Prop);
            BitUtils.ToggleBit(ref data[49][2], 2, LogicalPointsMasks[51].Prop);
            BitUtils.ToggleBit(ref data[49][2], 3, LogicalPointsMasks[52].Prop);
            BitUtils.ToggleBit(ref data[49][2], 4, LogicalPointsMasks[53].Prop);
            BitUtils.ToggleBit(ref data[49][2], 5, LogicalPointsMasks[54].Prop);
            BitUtils.ToggleBit(ref data[49][3], 0, LogicalPointsMasks[55].Prop);
            BitUtils.ToggleBit(ref data[49][3], 1, LogicalPointsMasks[56].Prop);
            BitUtils.ToggleBit(ref data[49][3], 2, LogicalPointsMasks[57].Prop);
            BitUtils.ToggleBit(ref data[49][3], 3, LogicalPointsMasks[58].Prop);
            BitUtils.ToggleBit(ref data[49][3], 4, LogicalPointsMasks[59].Prop);
            BitUtils.ToggleBit(ref data[49][3], 5, LogicalPointsMasks[60].Prop);
            BitUtils.ToggleBit(ref data[49][4], 0, LogicalPointsMasks[61].Prop);
            BitUtils.ToggleBit(ref data[49][4], 1, LogicalPointsMasks[62].Prop);
            BitUtils.ToggleBit(ref data[49][4], 2, LogicalPointsMasks[63].Prop);
            BitUtils.ToggleBit(ref data[49][4], 3, LogicalPointsMasks[64].Prop);
            BitUtils.ToggleBit(ref data[49][4], 4, LogicalPointsMasks[65].Prop);
            BitUtils.ToggleBit(ref data[49][4], 5, LogicalPointsMasks[66].Prop);

            /* Ustawienie wybranych opcji */
            for (int i = 0; i < Options.Count; i++)
                BitUtils.ToggleBit(ref data[50][1 + i / 8], i%8, Options[i].Prop);

            /* Ustawienie wartości timerów. */
            for (int i = 0; i < 11; i++)
                data[49][5 + i] = (byte)TimerSettings[i].Prop;

            // The second half of the timers goes to page 51. Each int is cast to byte, so only its
            // low eight bits are kept; a value of 300 is written as 44.
            for (int i = 0; i < 11; i++)
                data[51][1 + i] = (byte)TimerSettings[11 + i].Prop;


            /* Ustawienie liczby dwójbloków w BLU ZOW */
            data[51][15] = CntBlZow;

            /* Konfigurowanie datatable'a z LP. */
            int _maxPage = _points.Max(x => x.Page);
            // The page range comes from the database table. Every page from min to max is visited,
            // including pages with no definitions.
            int _minPage = _points.Min(x => x.Page);
            for (int p = _minPage; p <= _maxPage; p++)
            {
                // Only bytes 1 to 15 of a page carry logic point slots; byte 0 is never written
                // here.
                for (int bn = 1; bn <= 15; bn++)
                {
                    // Takes the first database definition at this page and byte. Slots without one
                    // keep their Basis bytes.
                    var __p = _points.FirstOrDefault(x => x.Page == p && x.ByteOrder == bn);
                    if (__p != null)
                    {
                        // Matches by Name against the device's current LogicPointDefinitions, so a
                        // renamed point is treated as unassigned.
                        var found = LogicPointDefinitions.FirstOrDefault(x => x.Name == __p.Name);
                        if (found != null)
                        {
                            // The address goes to page p and a one-hot bit mask to page p + 8.
                            // Bitpos counts from 1, so Bitpos 3 sets bit 2, giving 0x04.
                            data[p][bn] = found.Address;
                            data[p + 8][bn] = 0;
                            BitUtils.SetBit(ref data[p + 8][bn], found.Bitpos - 1);
                        }
                        else
                        {
                            // An unassigned slot gets 255 and an empty mask; Translate(raw) skips
                            // any slot holding 0xFF.
                            data[p][bn] = 255;
                            data[p + 8][bn] = 0;
                        }
                    }
                }
            }

            /* Konfigurowanie nagłówka urządzenia. */
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, new byte[][] { data[NumConfigurationHalfPages],
                                                                                data[NumConfigurationHalfPages + 1] });

            // Returns the copied pages with all edits applied, including the header written into
            // the two pages starting at NumConfigurationHalfPages.
            return data;
        }

        /// <summary>
        /// Reads the same positions that Translate() writes, after the base class has read its own
        /// part. It relies on the lists created by Initialize and on _points.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            // Base decoding runs first, so the values set below take precedence over anything it
            // assigns to the same properties.
            base.Translate(raw);

            // Renders bytes 13 to 15 of page 1 as hex without dashes; 0x0A, 0x1B, 0x2C become
            // "0A1B2C".
            SerialNumber = BitConverter.ToString(raw[1], 13, 3).Replace("-", string.Empty); /* Ustawienie nr. seryjnego */
            LogicVersion = raw[1][2];
            VirtualModuleAmounts[0].Prop = raw[3][1];
            VirtualModuleAmounts[1].Prop = raw[3][2];
            VirtualModuleAmounts[2].Prop = raw[3][3];
            // The same three counts are mirrored into NumVirtualModules, keeping the base
            // collection in step with VirtualModuleAmounts.
            NumVirtualModules[0] = raw[3][1];
            NumVirtualModules[1] = raw[3][2];
            NumVirtualModules[2] = raw[3][3];

            /* Zdekodowanie flagi wersji bezekranowej ATS3. */
            IsNoLcdVersion = BitUtils.IsBitSet(raw[3][12], 0);

            // The lowest set bit among bits 0 to 5 wins. A byte of 0x06 yields 1. If none of these
            // bits is set, AlarmFunc keeps its previous value.
            for (int i = 0; i < 6; i++)
            {
                if (BitUtils.IsBitSet(raw[3][15], i))
                {
                    AlarmFunc = (ALARMFUNC)i;
                    break;
                }
            }

            // Code still holding the old collection sees it emptied. A new collection is then
            // assigned before the slots are decoded.
            LogicPointDefinitions.Clear(); /* Czyszczenie listy punktów w pamięci. */
            SerialNumber = BitConverter.ToString(new byte[] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);  /* Dekodowanie nr. seryjnego BLU. */
            // Each password is read as exactly four UTF-8 bytes. Zero padding written by Translate
            // stays in the string as '\0' characters.
            LevelOnePassword = Encoding.UTF8.GetString(raw[1], 3, 4);
            LevelTwoPassword = Encoding.UTF8.GetString(raw[1], 7, 4);

            /* Dekodowanie portów komunikacyjnych. */
            SingleprocessorPortsTranslatorStrategy.TranslateIn(raw, CommPorts);

            /* Przetworzenie informacji od LP na poziomie obiektu DB */
            LogicPointDefinitions = new SafeObservableCollection<LogicPointDefinition>();
            // The page range is taken from the database table, the same way as in Translate(), so
            // both directions visit the same slots.
            int _maxPage = _points.Max(x => x.Page);
            int _minPage = _points.Min(x => x.Page);
            for (int p = _minPage; p <= _maxPage; p++)
            {
                for (int bn = 1; bn <= 15; bn++)
                {
                    // 0xFF marks an empty slot, which is the value Translate() writes for
                    // unassigned points.
                    if (raw[p][bn] != 0xFF)
                    {
                        // The database definition is cloned so that setting its address and bit
                        // position does not change the shared _points table. Slots without a
                        // definition are skipped.
                        var __p = _points.Find(x => x.Page == p && x.ByteOrder == bn)?.Clone();
                        if (__p != null)
                        {
                            // The slot byte on page p becomes the point's address, the reverse of
                            // Translate().
                            __p.Address = raw[p][bn];
                            byte _bitpos = 0;
                            // Scans from bit 7 down, so the highest set bit counts. A mask of 0x04
                            // gives i = 2, and an all-zero mask leaves _bitpos at 0.
                            for (int i = 7; i >= 0; i--)
                            {
                                if (BitUtils.IsBitSet(raw[p + 8][bn], i))
                                {
                                    _bitpos = (byte)(i);
                                    break;
                                }
                            }
                            // Converts back to the 1-based Bitpos that Translate() expects; 0x04
                            // becomes 3, and an empty mask becomes 1.
                            __p.Bitpos = (byte)(_bitpos + 1);
                            // Only slots with both a non-0xFF address and a database definition
                            // end up in the rebuilt list.
                            LogicPointDefinitions.Add(__p);
                        }
                    }
                }
            }

            /* Odczyt masek */
            LogicalPointsMasks[0].Prop = BitUtils.IsBitSet(raw[48][1], 0); /* Wejscia logicze BLU */
            LogicalPointsMasks[1].Prop = BitUtils.IsBitSet(raw[48][1], 1);
            LogicalPointsMasks[2].Prop = BitUtils.IsBitSet(raw[48][2], 0);
            LogicalPointsMasks[3].Prop = BitUtils.IsBitSet(raw[48][2], 1);
            LogicalPointsMasks[4].Prop = BitUtils.IsBitSet(raw[48][2], 2);
            LogicalPointsMasks[5].Prop = BitUtils.IsBitSet(raw[48][2], 3);
            LogicalPointsMasks[6].Prop = BitUtils.IsBitSet(raw[48][2], 4);
            LogicalPointsMasks[7].Prop = BitUtils.IsBitSet(raw[48][2], 5);
            LogicalPointsMasks[8].Prop = BitUtils.IsBitSet(raw[48][2], 6);
            LogicalPointsMasks[9].Prop = BitUtils.IsBitSet(raw[48][3], 0);
            LogicalPointsMasks[10].Prop = BitUtils.IsBitSet(raw[48][3], 1);
            LogicalPointsMasks[11].Prop = BitUtils.IsBitSet(raw[48][3], 2);
            LogicalPointsMasks[12].Prop = BitUtils.IsBitSet(raw[48][3], 3);
            LogicalPointsMasks[13].Prop = BitUtils.IsBitSet(raw[48][3], 4);
            LogicalPointsMasks[14].Prop = BitUtils.IsBitSet(raw[48][3], 5);
            LogicalPointsMasks[15].Prop = BitUtils.IsBitSet(raw[48][4], 0);
            LogicalPointsMasks[16].Prop = BitUtils.IsBitSet(raw[48][4], 1);
            LogicalPointsMasks[17].Prop = BitUtils.IsBitSet(raw[48][4], 2);
            LogicalPointsMasks[18].Prop = BitUtils.IsBitSet(raw[48][4], 3);
            LogicalPointsMasks[19].Prop = BitUtils.IsBitSet(raw[48][4], 4);
            LogicalPointsMasks[20].Prop = BitUtils.IsBitSet(raw[48][4], 5);
            LogicalPointsMasks[21].Prop = BitUtils.IsBitSet(raw[48][5], 0);
            LogicalPointsMasks[22].Prop = BitUtils.IsBitSet(raw[48][5], 1);
            LogicalPointsMasks[23].Prop = BitUtils.IsBitSet(raw[48][5], 2);
            LogicalPointsMasks[24].Prop = BitUtils.IsBitSet(raw[48][5], 3);
            LogicalPointsMasks[25].Prop = BitUtils.IsBitSet(raw[48][5], 4);
            LogicalPointsMasks[26].Prop = BitUtils.IsBitSet(raw[48][5], 5);
            LogicalPointsMasks[27].Prop = BitUtils.IsBitSet(raw[48][5], 6);
            LogicalPointsMasks[28].Prop = BitUtils.IsBitSet(raw[48][5], 7);
            LogicalPointsMasks[29].Prop = BitUtils.IsBitSet(raw[48][6], 0);
            LogicalPointsMasks[30].Prop = BitUtils.IsBitSet(raw[48][7], 0);
            LogicalPointsMasks[31].Prop = BitUtils.IsBitSet(raw[48][7], 1);
            LogicalPointsMasks[32].Prop = BitUtils.IsBitSet(raw[48][7], 2);
            LogicalPointsMasks[33].Prop = BitUtils.IsBitSet(raw[48][7], 3);
            LogicalPointsMasks[34].Prop = BitUtils.IsBitSet(raw[48][7], 4);
            LogicalPointsMasks[35].Prop = BitUtils.IsBitSet(raw[48][7], 5);
            LogicalPointsMasks[36].Prop = BitUtils.IsBitSet(raw[48][7], 6);
            LogicalPointsMasks[37].Prop = BitUtils.IsBitSet(raw[48][7], 7);
            LogicalPointsMasks[38].Prop = BitUtils.IsBitSet(raw[48][8], 0);
            // Indices 67 to 70 come from bits 1 to 4 of byte 8, the same non-sequential placement
            // Translate() uses.
            LogicalPointsMasks[67].Prop = BitUtils.IsBitSet(raw[48][8], 1); /* Nowe maski po aktualizacji */
            LogicalPointsMasks[68].Prop = BitUtils.IsBitSet(raw[48][8], 2);
            LogicalPointsMasks[69].Prop = BitUtils.IsBitSet(raw[48][8], 3);
            LogicalPointsMasks[70].Prop = BitUtils.IsBitSet(raw[48][8], 4);
            // Byte 9 bits 0 to 3 restore indices 39 to 42.
            LogicalPointsMasks[39].Prop = BitUtils.IsBitSet(raw[48][9], 0);
            LogicalPointsMasks[40].Prop = BitUtils.IsBitSet(raw[48][9], 1);
            LogicalPointsMasks[41].Prop = BitUtils.IsBitSet(raw[48][9], 2);
            LogicalPointsMasks[42].Prop = BitUtils.IsBitSet(raw[48][9], 3);
            // Output masks are read from page 49 bytes 1 to 4, six bits each, for indices 43 to
            // 66.
            LogicalPointsMasks[43].Prop = BitUtils.IsBitSet(raw[49][1], 0); /* Wyjścia logiczne BLU */
            LogicalPointsMasks[44].Prop = BitUtils.IsBitSet(raw[49][1], 1);
            LogicalPointsMasks[45].Prop = BitUtils.IsBitSet(raw[49][1], 2);
            LogicalPointsMasks[46].Prop = BitUtils.IsBitSet(raw[49][1], 3);
            LogicalPointsMasks[47].Prop = BitUtils.IsBitSet(raw[49][1], 4);
            LogicalPointsMasks[48].Prop = BitUtils.IsBitSet(raw[49][1], 5);
            LogicalPointsMasks[49].Prop = BitUtils.IsBitSet(raw[49][2], 0);
            LogicalPointsMasks[50].Prop = BitUtils.IsBitSet(raw[49][2], 1);
            LogicalPointsMasks[51].Prop = BitUtils.IsBitSet(raw[49][2], 2);
            LogicalPointsMasks[52].Prop = BitUtils.IsBitSet(raw[49][2], 3);
            LogicalPointsMasks[53].Prop = BitUtils.IsBitSet(raw[49][2], 4);
            LogicalPointsMasks[54].Prop = BitUtils.IsBitSet(raw[49][2], 5);
            LogicalPointsMasks[55].Prop = BitUtils.IsBitSet(raw[49][3], 0);
            LogicalPointsMasks[56].Prop = BitUtils.IsBitSet(raw[49][3], 1);
            LogicalPointsMasks[57].Prop = BitUtils.IsBitSet(raw[49][3], 2);
            LogicalPointsMasks[58].Prop = BitUtils.IsBitSet(raw[49][3], 3);
            LogicalPointsMasks[59].Prop = BitUtils.IsBitSet(raw[49][3], 4);
            LogicalPointsMasks[60].Prop = BitUtils.IsBitSet(raw[49][3], 5);
            LogicalPointsMasks[61].Prop = BitUtils.IsBitSet(raw[49][4], 0);
            LogicalPointsMasks[62].Prop = BitUtils.IsBitSet(raw[49][4], 1);
            LogicalPointsMasks[63].Prop = BitUtils.IsBitSet(raw[49][4], 2);
            LogicalPointsMasks[64].Prop = BitUtils.IsBitSet(raw[49][4], 3);
            LogicalPointsMasks[65].Prop = BitUtils.IsBitSet(raw[49][4], 4);
            LogicalPointsMasks[66].Prop = BitUtils.IsBitSet(raw[49][4], 5);

            /* Odczyt wybranych opcji */
            for (int i = 0; i < Options.Count; i++)
                Options[i].Prop = BitUtils.IsBitSet(raw[50][1 + i /8], i % 8);

            /* Odczyt wartości timerów */
            for (int i = 0; i < 11; i++)
                TimerSettings[i].Prop = raw[49][5+i];

            // Timers 11 to 21 come back from page 51 bytes 1 to 11. Each value is the raw byte, so
            // it always falls between 0 and 255.
            for (int i = 0; i < 11; i++)
                TimerSettings[11 + i].Prop = raw[51][1 + i];

            /* Odczyt liczby dwójbloków w BLU ZOW */
            CntBlZow = raw[51][15];

            /* Odczyt nagłówka urządzenia */
            Header = StandardLabelTranslator.Translate(raw[NumConfigurationHalfPages], raw[NumConfigurationHalfPages + 1], 16, 1);
        }

        /// <summary>
        /// Returns a new list holding the same Track objects cast to TrackBase. Adding to or
        /// removing from it does not change PowerTracks.
        /// </summary>
        public List<TrackBase> GetTracks()
        {
            return PowerTracks.Cast<TrackBase>().ToList();
        }

        /// <summary>
        /// Adres funkcyjny urządzeń ATS3
        /// </summary>
        public int GetAddress() { return 7; }
    }
}
