/*
 * Holds the configuration of a ZSZ MLG device as typed properties and converts it to and from the
 * device's list of raw byte pages. Initialize must run first. It sets the I/O strategies, four
 * communication ports, nine fields, the duplication slots, 24 WSM tracks, 64 NC flags and 511 IEC
 * points, and both Translate methods index into those collections by position.
 * Translate(List<byte[]>) decodes the pages into properties. Translate() deep-clones Basis and
 * writes the same pages, bytes and bits back, so every offset in one method must be mirrored in
 * the other. The label methods enumerate and insert field, localization and transformer labels in
 * one shared order.
 */
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules.Tracks;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConnectionPorts.Strategies;
using IxvoNix.Core.DataIO.IOStrategies;
using IxvoNix.Core.DataIO.IOStrategies.DeviceSpecific;
using IxvoNix.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ
{
    /// <summary>
    /// Besides byte translation, the class exposes extra labels through IHasAdditionalLabels and
    /// hands out its WSM tracks as logic point duplication managers.
    /// </summary>
    public class ZSZ_MLG : MLGBase, IHasAdditionalLabels, IManagesLogicPointsDuplications
    {
        public const int GeneralConfigStartPage = 0;
        /// <summary>
        /// Besides sizing the general area, this value is the page where both Translate methods
        /// start the WSM block.
        /// </summary>
        public const int PagesToFetchGeneralConfig = 105;

        /// <summary>
        /// Neither Translate method reads WsmConfigStartPage or IecConfigStartPage. Their WSM and
        /// IEC page positions come from PagesToFetchGeneralConfig and a local value of 152.
        /// </summary>
        public const int WsmConfigStartPage = 176;
        public const int PagesToFetchWsmConfig = 47;

        public const int IecConfigStartPage = 240;
        public const int PagesToFetchIecConfig = 8;

        /// <summary>
        /// One field per letter in Initialize's phases array. Translate reads field i from page 22
        /// + i, so pages 22 to 30.
        /// </summary>
        private const int NumberOfFields = 9;

        #region Private Fields

        /// <summary>
        /// Indexes matter here, because inversion, mask and data stream nibbles in page 16 are
        /// paired by field index.
        /// </summary>
        private List<Field> fields;

        /// <summary>
        /// The bus coupler and two transformer fields created in Initialize; neither Translate
        /// method reads or writes them.
        /// </summary>
        private List<Field> additionalFields;

        #region Custom Serializable Properties

        /// <summary>
        /// Module presence, decoded from pages 2 and 3 and encoded back into them by the hybrid
        /// presence list translator.
        /// </summary>
        private SafeObservableCollection<Position> layout;

        /// <summary>
        /// 80 slots of logical point numbers, each set to 255 in Initialize.
        /// </summary>
        private ObservableCollection<LogicalPointDuplication> inputDuplications;

        private ObservableCollection<LogicalPointDuplication> outputDuplications;

        #endregion
        #region Scalar Caching Variables

        private ushort differentialCurrent;
        private ushort startingCurrent;
        private ushort minPhaseCurrent;
        private ushort zeroCurrent;
        private ushort blockadeAngle;
        private int blockadeTime;

        /// <summary>
        /// Kept within 0 to 13; the device byte holds this value plus 2 in its low nibble.
        /// </summary>
        private byte schematicNumber;

        private bool useSequentialAlgorithm;
        private bool fiveFieldVersion;
        private ushort timeT5;

        private List<byte> fieldMasks;
        private List<byte> dataStreams;

        private uint flashId;
        private uint checksum32;

        private string localizationLabel;

        private string transformatorOneLabel;

        private string transformatorTwoLabel;

        /// <summary>
        /// Eight recorder flags, one per bit of byte 16 on page 0.
        /// </summary>
        private bool[] recordersPresenceList;

        private ConnectorCriteriumValue connectorCriterium;

        #endregion

        /// <summary>
        /// OUTPUT logic points from the database. Translate(raw) resolves alarm slot numbers
        /// against this list and drops numbers it does not contain.
        /// </summary>
        private List<LogicPointDefinition> _outputsLogicPoints;

        #endregion

        #region Events

        /// <summary>
        /// Raised by the SchematicNumber setter with the value after assignment; the empty default
        /// handler means no subscriber is needed.
        /// </summary>
        public event EventHandler<int> SchematicNumberChanged = (sender, e) => { };

        #endregion

        [Parameterizable]
        public List<Field> Fields
        {
            get => fields;
            set => SetProperty(ref fields, value, "Fields");
        }

        [Parameterizable]
        public List<Field> AdditionalFields
        {
            get => additionalFields;
            set => SetProperty(ref additionalFields, value, "AdditionalFields");
        }

        public SafeObservableCollection<Position> Layout
        {
            get => layout;
            set => SetProperty(ref layout, value, "Layout");
        }

        public ObservableCollection<LogicalPointDuplication> InputDuplications
        {
            get => inputDuplications;
            set => SetProperty(ref inputDuplications, value, "InputDuplications");
        }

        public ObservableCollection<LogicalPointDuplication> OutputDuplications
        {
            get => outputDuplications;
            set => SetProperty(ref outputDuplications, value, "OutputDuplications");
        }

        [Parameter(0, 5000)]
        public ushort DifferentialCurrent
        {
            get => differentialCurrent;
            set => SetProperty(ref differentialCurrent, value, "DifferentialCurrent");
        }

        [Parameter(0, 50000)]
        public ushort StartingCurrent
        {
            get => startingCurrent;
            set => SetProperty(ref startingCurrent, value, "StartingCurrent");
        }

        [Parameter(0, 50000)]
        public ushort MinPhaseCurrent
        {
            get => minPhaseCurrent;
            set => SetProperty(ref minPhaseCurrent, value, "MinPhaseCurrent");
        }

        [Parameter(0, 5000)]
        public ushort ZeroCurrent
        {
            get => zeroCurrent;
            set => SetProperty(ref zeroCurrent, value, "ZeroCurrent");
        }

        [Parameter(0, 120)]
        public ushort BlockadeAngle
        {
            get => blockadeAngle;
            set => SetProperty(ref blockadeAngle, value, "BlockadeAngle");
        }

        [Parameter(0, 250)]
        public int BlockadeTime
        {
            get => blockadeTime;
            set => SetProperty(ref blockadeTime, value, "BlockadeTime");
        }

        [Parameter(0, 13)]
        public byte SchematicNumber
        {
            get => schematicNumber;
            set
            {
                // The event fires after every assignment, whether or not the value changed,
                // including the assignment made inside Translate(raw).
                SetProperty(ref schematicNumber, value, "SchematicNumber");
                SchematicNumberChanged?.Invoke(this, schematicNumber);
            }
        }

        [Parameter(false, true)]
        public bool UseSequentialAlgorithm
        {
            get => useSequentialAlgorithm;
            set => SetProperty(ref useSequentialAlgorithm, value, "UseSequentialAlgorithm");
        }

        [Parameter(false, true)]
        public bool FiveFieldVersion
        {
            get => fiveFieldVersion;
            set => SetProperty(ref fiveFieldVersion, value, "FiveFieldVersion");
        }

        [Parameter(0, 2000)]
        public ushort TimeT5
        {
            get => timeT5;
            set => SetProperty(ref timeT5, value, "TimeT5");
        }

        public List<byte> FieldMasks
        {
            get => fieldMasks;
            set => SetProperty(ref fieldMasks, value, "FieldMasks");
        }

        public List<byte> DataStreams
        {
            get => dataStreams;
            set => SetProperty(ref dataStreams, value, "DataStreams");
        }

        public uint FlashId
        {
            get => flashId;
            set => SetProperty(ref flashId, value, "FlashId");
        }

        public uint Checksum32
        {
            get => checksum32;
            set => SetProperty(ref checksum32, value, "Checksum32");
        }

        [Parameter("Lok 1", "Lokalizacja jeden")]
        public string LocalizationLabel
        {
            get => localizationLabel;
            set => SetProperty(ref localizationLabel, value, "LocalizationLabel");
        }

        [Parameter("TR1", "Transformator jeden")]
        public string TransformatorOneLabel
        {
            get => transformatorOneLabel;
            set => SetProperty(ref transformatorOneLabel, value, "TransformatorOneLabel");
        }

        [Parameter("TR2", "Transformator dwa")]
        public string TransformatorTwoLabel
        {
            get => transformatorTwoLabel;
            set => SetProperty(ref transformatorTwoLabel, value, "TransformatorTwoLabel");
        }

        public bool[] RecordersPresenceList
        {
            get => recordersPresenceList;
            set => SetProperty(ref recordersPresenceList, value, "RecordersPresenceList");
        }

        public ConnectorCriteriumValue ConnectorCriterium
        {
            get => connectorCriterium;
            set => SetProperty(ref connectorCriterium, value, "ConnectorCriterium");
        }

        /// <summary>
        /// Four alarms. Alarm i owns pages 48 + 2i and 49 + 2i, which give 32 output logic point
        /// slots.
        /// </summary>
        public List<AlarmConfiguration> AlarmConfigurations { get; set; }

        /// <summary>
        /// Database INPUT_IO_BINDING points; used to fill the Description of each decoded input
        /// duplication.
        /// </summary>
        public List<LogicPointDefinition> InputsDefinitions { get; set; }

        public List<LogicPointDefinition> OutputsDefinitions { get; set; }

        /// <summary>
        /// 24 tracks from CreateWsmTracksConfiguration: eight modules of three tracks each.
        /// </summary>
        public List<SOLVATIXTrack> WsmModulesConfiguration { get; set; }

        /// <summary>
        /// 511 IEC points in the order built by CreateIECPointsCollection; position i selects the
        /// point's enable bit and negation bit.
        /// </summary>
        public List<IECPoint> GIProcessDefinitions { get; set; }

        /// <summary>
        /// 64 flags named by module and track, stored one bit each on page 104.
        /// </summary>
        public NamedBinding<bool>[] PhysicalNCConfigs { get; set; }

        /// <summary>
        /// Used by the JSON deserializer; it sets nothing itself, so every collection stays null
        /// unless Initialize runs.
        /// </summary>
        [JsonConstructor]
        private ZSZ_MLG()
        {
        }

        /// <summary>
        /// Passes header, identifier and parent to the base class; the collections are created in
        /// Initialize, not here.
        /// </summary>
        public ZSZ_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {

        }

        #region MLG

        /// <summary>
        /// Builds the default state the Translate methods depend on. Calling it again clears or
        /// recreates every collection, while scalar settings keep their values.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            FetcherStrategy = new ZSZConfigurationFetcherStrategy();
            WriterStrategy = new ZSZConfigurationWriterStrategy();
            TreeFetcherStrategy = new CZAZSZLogicalTreeFetcherStrategy();
            ServiceStrategy = new StandardServiceStrategy();

            // Port order matters. Both Translate methods pass CommPorts[0] to [3] by index to the
            // multiprocessor port translator, with the USB port at index 3.
            CommPorts.Clear();

            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 1 - Światłowód"
            });

            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 2 - RS485"
            });

            CommPorts.Add(new SerialCommPort()
            {
                Name = "Port Komunikacyjny 3 - RS485"
            });

            CommPorts.Add(new USBCommPort()
            {
                Name = "Port Komunikacyjny 4 - USB"
            });

            // These lists must exist before the loops below add to them.
            Fields = new List<Field>();
            AdditionalFields = new List<Field>();
            Layout = new SafeObservableCollection<Position>();
            OutputDuplications = new SafeObservableCollection<LogicalPointDuplication>();
            InputDuplications = new SafeObservableCollection<LogicalPointDuplication>();

            // Three separate database reads. Input and output bindings become public definitions,
            // while the OUTPUT points are kept privately for decoding alarms.
            InputsDefinitions = IxvoNixDatabaseConnection.ReadLogicPoints(nameof(ZSZ_MLG),
                LOGIC_POINT_TYPE.INPUT_IO_BINDING).ToList();
            OutputsDefinitions = IxvoNixDatabaseConnection.ReadLogicPoints(nameof(ZSZ_MLG),
                LOGIC_POINT_TYPE.OUTPUT_IO_BINDING).ToList();
            _outputsLogicPoints = IxvoNixDatabaseConnection.ReadLogicPoints(nameof(ZSZ_MLG),
                LOGIC_POINT_TYPE.OUTPUT).ToList();

            // The order of this list fixes the page pair each alarm uses: index 0 uses pages 48
            // and 49, and index 3 uses pages 54 and 55.
            AlarmConfigurations = new List<AlarmConfiguration>()
            {
                new AlarmConfiguration(this, "AW", "AW - Awaria"),
                new AlarmConfiguration(this, "UP", "UP - Upomnienie"),
                new AlarmConfiguration(this, "AL1", "AL1 - Alarm 1"),
                new AlarmConfiguration(this, "AL2", "AL2 - Alarm 2")
            };

            DataStreams = new List<byte>();
            FieldMasks = new List<byte>();

            for (int i = 0; i < 4; i++)
            {
                DataStreams.Add(0);
                FieldMasks.Add(0);
            }

            // Nine letters for the nine fields; NumberOfFields must not exceed this array's
            // length, or phases[i] throws.
            char[] phases = new char[] { 'A', 'B', 'C', 'D', 'S', 'E', 'F', 'G', 'H' };

            for (int i = 0; i < NumberOfFields; i++)
            {
                Fields.Add(new Field($"Pole {phases[i]} ", i)
                {
                    Parent = this
                });
            }

            AdditionalFields.Add(new Field("Pole łącznika szyn")
            {
                Parent = this
            });

            AdditionalFields.Add(new Field("Pole transformatora 1")
            {
                Parent = this
            });

            AdditionalFields.Add(new Field("Pole transformatora 2")
            {
                Parent = this
            });

            // 80 slots each, matching the input slots on pages 32 to 36. The value 255 is also
            // what the WSM and alarm encoders write for an empty slot.
            for (int i = 0; i < 80; i++)
            {
                OutputDuplications.Add(new LogicalPointDuplication()
                {
                    Number = 255,
                    IsNegation = false
                });

                InputDuplications.Add(new LogicalPointDuplication()
                {
                    Number = 255,
                    IsNegation = false
                });
            }

            // Example: x = 13 gives "SOLVATIX 2 - Tor 6". Bit x later sits in page 104, byte x / 8
            // + 1, bit x % 8.
            PhysicalNCConfigs = Enumerable.Range(0, 64)
                .Select(x => new NamedBinding<bool>($"SOLVATIX {x / 8 + 1} - Tor {x % 8 + 1}", false)).ToArray();

            // WSM tracks and IEC points are materialized into lists so that both Translate methods
            // can index them.
            WsmModulesConfiguration = CreateWsmTracksConfiguration().ToList();
            GIProcessDefinitions = CreateIECPointsCollection().ToList();

            // Eight entries; Translate(raw) replaces them with the bits of page 0, byte 16.
            RecordersPresenceList = new bool[8];
        }

        public override Type ParentType => typeof(ZSZ_MLG);

        /// <summary>
        /// Decodes raw pages into properties. Initialize must have run, so that Fields, the
        /// duplications, WSM tracks, IEC points and CommPorts exist. raw must cover every page
        /// touched here, including pages 152 to 159 and configPage + 25.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            //Czyścimy definicje punktów logicznych - ZSZ nie ma niczego w pamięci typu LogicPointDefinition
            LogicPointDefinitions.Clear();

            // Each bit of byte 16 on page 0 becomes one recorder flag.
            RecordersPresenceList = raw[0][16].GetBits();

            // Each password is four bytes, at offsets 3 and 7 of page 1. NUL padding is stripped,
            // so a two-character password comes back without trailing zeros.
            LevelOnePassword = Encoding.UTF8.GetString(raw[1], 3, 4).Replace("\0", string.Empty);
            LevelTwoPassword = Encoding.UTF8.GetString(raw[1], 7, 4).Replace("\0", string.Empty);

            // The three serial bytes become hex digits without separators; for example, 0x12,
            // 0xAB, 0x05 gives "12AB05".
            SerialNumber = BitConverter.ToString(new byte[] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);

            // Pages 2 and 3 together hold the module presence list.
            Layout = new SafeObservableCollection<Position>(TranslateLayoutIn(new List<byte[]>()
            {
                raw[2],
                raw[3]
            }));

            // The device counts as two-case as soon as any module reports a case number above
            // zero.
            IsTwoCase = Layout.Any(c => c.CaseNumber > 0);

            // Seven port slots. The three serial ports fill slots 0 to 2, slots 3 to 5 are null
            // and the USB port takes slot 6, the same order that Translate() uses.
            MultiprocessorPortsTranslatorStrategy.TranslateIn(raw, new List<CommPort>()
            {
                CommPorts[0],
                CommPorts[1],
                CommPorts[2],
                null,
                null,
                null,
                CommPorts[3]
            }, true);

            // Four bytes at offset 5 of page 14 and four bytes at offset 13 of page 15, in
            // BitConverter's machine byte order.
            FlashId = BitConverter.ToUInt32(raw[14], 5);
            Checksum32 = BitConverter.ToUInt32(raw[15], 13);

            // A single byte, so the decoded value is 0 to 255.
            BlockadeTime = raw[16][2];

            int tempByte = 0;

            // Each byte packs two fields: the low nibble for field 2i and the high nibble for
            // field 2i + 1, with bit j holding Inversions[j]. Example: 0xA3 sets Inversions 0 and
            // 1 of field 0, and Inversions 1 and 3 of field 1. With nine fields, Count / 2 is 4,
            // so bytes 5 to 8 cover fields 0 to 7.
            for (int i = 0; i < Fields.Count / 2; i++)
            {
                tempByte = raw[16][5 + i] & 0x0F;

                for (int j = 0; j < 4; j++)
                {
                    Fields[2 * i].Inversions[j].Prop = (tempByte & (1 << j)) != 0;
                }

                tempByte = (raw[16][5 + i] & 0xF0) >> 4;

                for (int j = 0; j < 4; j++)
                {
                    Fields[2 * i + 1].Inversions[j].Prop = (tempByte & (1 << j)) != 0;
                }
            }

            tempByte = 0;

            // Masks use the same nibble layout, in bytes 9 to 12 of page 16.
            for (int i = 0; i < Fields.Count / 2; i++)
            {
                tempByte = raw[16][9 + i] & 0x0F;

                for (int j = 0; j < 4; j++)
                {
                    Fields[2 * i].Masks[j].Prop = (tempByte & (1 << j)) != 0;
                }

                tempByte = (raw[16][9 + i] & 0xF0) >> 4;

                for (int j = 0; j < 4; j++)
                {
                    Fields[2 * i + 1].Masks[j].Prop = (tempByte & (1 << j)) != 0;
                }
            }

            // Data streams use the same nibble layout, in bytes 13 to 16; for example, 0x21 gives
            // field 0 stream 1 and field 1 stream 2.
            for (int i = 0; i < Fields.Count / 2; i++)
            {
                Fields[2 * i].DataStream = raw[16][13 + i] & 0x0F;
                Fields[2 * i + 1].DataStream = (raw[16][13 + i] & 0xF0) >> 4;
            }

            // 16-bit values at odd offsets of page 17; Translate() writes them back at the same
            // offsets.
            DifferentialCurrent = Translator.ToUInt16(raw[17], 1);
            StartingCurrent = Translator.ToUInt16(raw[17], 3);
            MinPhaseCurrent = Translator.ToUInt16(raw[17], 5);
            BlockadeAngle = Translator.ToUInt16(raw[17], 7);
            TimeT5 = Translator.ToUInt16(raw[17], 9);
            ZeroCurrent = Translator.ToUInt16(raw[17], 15);
            // Byte 14 lies between TimeT5 at offset 9 and ZeroCurrent at offset 15.
            ConnectorCriterium = (ConnectorCriteriumValue)raw[17][14];

            // Translate all fields

            for (int i = 0; i < Fields.Count; i++)
            {
                // Field i parses the whole of page 22 + i.
                Fields[i].Translate(raw[22 + i]);
            }

            InputDuplications.Clear();
            OutputDuplications.Clear();

            // Slot i sits at page 32 + i / 16, byte i % 16 + 1, and its negation at page 37, byte
            // i / 8 + 1, bit i % 8. Example: i = 37 gives page 34, byte 6, with its negation in
            // byte 5, bit 5. Unlike alarm and WSM slots, 0 and 255 are kept here. Description
            // stays empty when no input definition has that number.
            for (int i = 0; i < 80; i++)
            {
                var duplication = new LogicalPointDuplication()
                {
                    Name = i.ToString(),
                    Number = raw[32 + i / 16][i % 16 + 1],
                    IsNegation = BitUtils.IsBitSet(raw[37][i / 8 + 1], i % 8),
                    Description = InputsDefinitions.FirstOrDefault(x => x.Number == raw[32 + i / 16][i % 16 + 1])?.Description ?? String.Empty
                };
                InputDuplications.Add(duplication);
            }

            // Each alarm scans its 32 slots. The values 0 and 255 mark empty slots, and numbers
            // missing from _outputsLogicPoints are dropped, so the decoded list is compacted and
            // can be shorter than the slots in use.
            for (int i = 0; i < AlarmConfigurations.Count; i++)
            {
                AlarmConfigurations[i].LogicalPointDuplications.Clear();

                for (int j = 0; j < 32; j++)
                {
                    // Example: alarm i = 2, slot j = 20 reads page 48 + 1 + 4 = 53, byte 5.
                    byte number = raw[48 + j / 16 + i * 2][1 + j % 16];

                    if (number != 255 && number != 0)
                    {
                        var lp = _outputsLogicPoints
                                .FirstOrDefault(x => x.Number == number);

                        if (lp != null)
                        {
                            AlarmConfigurations[i].LogicalPointDuplications.Add(
                                new LogicalPointDuplication(lp));
                        }
                    }
                }
            }

            #region Text And Labels

            // Label pages start after the configuration half-pages counted by the base class, and
            // each label takes two pages. Header, localization and transformers 1 and 2 take
            // offsets 0 to 7, then field i takes 8 + 2i and 9 + 2i, so field 8 ends at offset 25.
            int configPage = NumConfigurationHalfPages;

            Header = StandardLabelTranslator.Translate(raw[configPage], raw[configPage + 1], 16, 1);
            LocalizationLabel = StandardLabelTranslator.Translate(raw[configPage + 2], raw[configPage + 3], 16, 1);

            TransformatorOneLabel = StandardLabelTranslator.Translate(raw[configPage + 4], raw[configPage + 5], 16, 1);
            TransformatorTwoLabel = StandardLabelTranslator.Translate(raw[configPage + 6], raw[configPage + 7], 16, 1);

            for (int i = 0; i < Fields.Count; i++)
            {
                Fields[i].Header = StandardLabelTranslator.Translate(raw[2 * i + configPage + 8],
                    raw[2 * i + configPage + 9], 16, 1);
            }

            #endregion
            #region Additional Properties

            // Bits 4 and 5 share page 16, byte 1 with the schematic number in the low nibble.
            UseSequentialAlgorithm = BitUtils.IsBitSet(raw[16][1], 4);
            FiveFieldVersion = BitUtils.IsBitSet(raw[16][1], 5);

            #endregion

            #region Physical NCs
            // 64 NC flags, eight per byte, in bytes 1 to 8 of page 104.
            for (int i = 0; i < PhysicalNCConfigs.Length; i++)
            {
                PhysicalNCConfigs[i].Prop = BitUtils.IsBitSet(raw[104][i / 8 + 1], i % 8);
            }
            #endregion

            // The low nibble stores the schematic number plus 2, and the result is limited to 0 to
            // 13. Example: a nibble of 5 gives 3. This assignment also raises
            // SchematicNumberChanged.
            SchematicNumber = (byte)MathUtils.LimitToRange((raw[16][1] & 0x0F) - 2, 0, 13);

            #region WSM

            // The WSM block begins at page 105, and each group returned by Split(8) takes a
            // 16-page block. Pages +0 to +7 hold logic point numbers, one page per track, and +8
            // holds negation bits, two bytes per track. Pages +9 to +12 hold delays and times as
            // 16-bit values at byte 1 + 2i, and +13 holds the flag byte at 1 + 2i.
            int wsmConfigStart = PagesToFetchGeneralConfig;
            int wsmTrackIndex = 0;

            foreach (var device in WsmModulesConfiguration.Split(8))
            {
                int startPage = wsmConfigStart + wsmTrackIndex;

                for (int i = 0; i < device.Length; i++)
                {
                    var duplications = new List<LogicalPointDuplication>(16);

                    // Up to 16 numbers per track. Zeros and 255s are skipped, so the decoded list
                    // is compacted. Example: track i = 2, j = 10 reads page startPage + 2, byte
                    // 11, and its negation from page startPage + 8, byte 6, bit 2.
                    for (int j = 0; j <= 15; j++)
                    {
                        if (raw[startPage + i][j + 1] != 255 && raw[startPage + i][j + 1] != 0)
                        {
                            duplications.Add(new LogicalPointDuplication()
                            {
                                Number = raw[startPage + i][j + 1],
                                IsNegation = BitUtils.IsBitSet(raw[startPage + 8][2 * i + j / 8 + 1], j % 8)
                            });
                        }
                    }

                    // A new collection replaces the old one, so handlers attached to the track's
                    // previous collection no longer see changes.
                    device[i].LogicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>(duplications);

                    device[i].ExcitementDelay = Translator.ToUInt16(raw[startPage + 9], 1 + i * 2);
                    device[i].VanishDelay = Translator.ToUInt16(raw[startPage + 10], 1 + i * 2);

                    device[i].MinimumExcitementTime = Translator.ToUInt16(raw[startPage + 11], 1 + i * 2);
                    device[i].MaximumExcitementTime = Translator.ToUInt16(raw[startPage + 12], 1 + i * 2);

                    // Bits 0 to 7 of the flag byte map in order to: excitement delay, vanish
                    // delay, minimum and maximum excitement time switches, hold till cancel, the
                    // two additional flags, and normally closed.
                    device[i].UseExcitementDelay = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 0);
                    device[i].UseVanishDelay = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 1);

                    device[i].UseMinimumExcitementTime = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 2);
                    device[i].UseMaximumExcitementTime = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 3);

                    device[i].HoldTillCancel = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 4);

                    device[i].AdditionalFlagOne = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 5);
                    device[i].AdditionalFlagTwo = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 6);

                    device[i].IsNormallyClosed = BitUtils.IsBitSet(raw[startPage + 13][1 + 2 * i], 7);
                }

                // Each group advances 16 pages, although a group uses only pages +0 to +13.
                wsmTrackIndex += 16;
            }
            #endregion

            #region IEC 

            // Enable bits occupy pages 152 to 155 and negation bits pages 156 to 159, with 128
            // points per page and eight per byte from byte 1. Example: i = 300 reads page 154,
            // byte 6, bit 4.
            int iecConfigStart = 152;

            for (int i = 0; i < GIProcessDefinitions.Count; i++)
            {
                GIProcessDefinitions[i].Enabled = BitUtils.IsBitSet(raw[iecConfigStart + i / 128][1 + (i / 8) % 16], i % 8);
                GIProcessDefinitions[i].Negated = BitUtils.IsBitSet(raw[iecConfigStart + 4 + i / 128][1 + (i / 8) % 16], i % 8);
            }

            #endregion
        }

        /// <summary>
        /// Encodes the properties into a copy of Basis. Pages and bytes not written here keep their
        /// Basis values, and each written position mirrors Translate(raw).
        /// </summary>
        public override List<byte[]> Translate()
        {
            var result = Basis.DeepClone();

            LogicPointDefinitions.Clear();

            // The list is reversed before being merged into page 0, byte 16, the byte that
            // Translate(raw) splits with GetBits.
            result[0][16] = RecordersPresenceList.Reverse().ToArray().MergeBitsToByte();

            // Each four-byte password area is zeroed first, so a shorter password leaves zero
            // padding, which the reader strips.
            Array.Clear(result[1], 3, 4);
            Encoding.UTF8.GetBytes(LevelOnePassword, 0, LevelOnePassword.Length, result[1], 3);

            Array.Clear(result[1], 7, 4);
            Encoding.UTF8.GetBytes(LevelTwoPassword, 0, LevelTwoPassword.Length, result[1], 7);

            // The hex serial text goes back into bytes 13 to 15 of page 1.
            TALMERENUtils.GetSerialBytesFromHex(SerialNumber, result[1], 13, 3);

            // The first two encoded pages replace pages 2 and 3 whole.
            var layout = CZAZSZLogicalTreeFetcherStrategy.TranslateHybridPresenceList(Layout.ToList());

            result[2] = layout[0];
            result[3] = layout[1];

            // Same seven-slot port order as the read side; changing it in only one place would
            // move ports between device slots.
            MultiprocessorPortsTranslatorStrategy.TranslateOut(result, new List<CommPort>()
            {
                CommPorts[0],
                CommPorts[1],
                CommPorts[2],
                null,
                null,
                null,
                CommPorts[3]
            }, true);

            Translator.InsertUInt16((ushort)FlashId, result[14], 5);
            // Byte 1 is overwritten, so bits 4 to 7 start cleared. The low nibble gets
            // SchematicNumber + 2 (for example, 3 becomes 5), and the next two lines handle bits 4
            // and 5.
            result[16][1] = Convert.ToByte(SchematicNumber + 2);

            BitUtils.ToggleBit(ref result[16][1], 4, UseSequentialAlgorithm); //Sekwencyjny algorytm rozdziału IND i STW
            BitUtils.ToggleBit(ref result[16][1], 5, FiveFieldVersion);//Schemat z pięcioma polami
                
            // Convert.ToByte throws OverflowException if BlockadeTime is outside 0 to 255.
            result[16][2] = Convert.ToByte(BlockadeTime);

            int tempByte = 0;

            // Field 2i + 1 goes in the high nibble and field 2i in the low nibble, as on read. The
            // flags are listed highest index first, while the read side takes Inversions[j] from
            // bit j.
            for (int i = 0; i < Fields.Count / 2; i++)
            {
                var field = Fields[2 * i + 1];
                tempByte = new bool[]
                    {
                    field.Inversions[3].Prop,
                    field.Inversions[2].Prop,
                    field.Inversions[1].Prop,
                    field.Inversions[0].Prop
                    }.MergeBitsToByte();

                // The high nibble is assigned first and the low nibble is ORed in, so no bits from
                // Basis remain in these bytes.
                result[16][5 + i] = Convert.ToByte((tempByte << 4) & 0xF0);

                field = Fields[2 * i];

                tempByte = new bool[]
                {
                    field.Inversions[3].Prop,
                    field.Inversions[2].Prop,
                    field.Inversions[1].Prop,
                    field.Inversions[0].Prop
                }.MergeBitsToByte();

                result[16][5 + i] |= Convert.ToByte(tempByte & 0x0F);
            }

            tempByte = 0;

            // Masks follow the inversion layout, in bytes 9 to 12.
            for (int i = 0; i < Fields.Count / 2; i++)
            {
                var field = Fields[2 * i + 1];

                tempByte = new bool[]
                    {
                    field.Masks[3].Prop,
                    field.Masks[2].Prop,
                    field.Masks[1].Prop,
                    field.Masks[0].Prop
                    }.MergeBitsToByte();

                result[16][9 + i] = Convert.ToByte((tempByte << 4) & 0xF0);

                field = Fields[2 * i];

                tempByte = new bool[]
                    {
                    field.Masks[3].Prop,
                    field.Masks[2].Prop,
                    field.Masks[1].Prop,
                    field.Masks[0].Prop
                    }.MergeBitsToByte();

                result[16][9 + i] |= Convert.ToByte(tempByte & 0x0F);
            }

            // The masks cut DataStream values above 15 to their low four bits. Example: streams 1
            // and 2 for fields 0 and 1 give 0x21.
            for (int i = 0; i < Fields.Count / 2; i++)
            {
                result[16][13 + i] = Convert.ToByte((Fields[2 * i + 1].DataStream << 4) & 0xF0);
                result[16][13 + i] |= Convert.ToByte(Fields[2 * i].DataStream & 0x0F);
            }

            // Same page 17 offsets as the read side; byte 14 takes the connector criterium below.
            Translator.InsertUInt16(DifferentialCurrent, result[17], 1);
            Translator.InsertUInt16(StartingCurrent, result[17], 3);
            Translator.InsertUInt16(MinPhaseCurrent, result[17], 5);
            Translator.InsertUInt16(BlockadeAngle, result[17], 7);
            Translator.InsertUInt16(TimeT5, result[17], 9);
            Translator.InsertUInt16(ZeroCurrent, result[17], 15);

            result[17][14] = (byte)ConnectorCriterium;

            // Each field's own encoder supplies the whole of page 22 + i.
            for (int i = 0; i < Fields.Count; i++)
            {
                result[22 + i] = Fields[i].Translate();
            }

            // Numbers and negation bits go to the same positions on pages 32 to 37 that the reader
            // uses.
            for (int i = 0; i < InputDuplications.Count; i++)
            {
                result[32 + i / 16][i % 16 + 1] = InputDuplications[i].Number;
                BitUtils.ToggleBit(ref result[37][i / 8 + 1], i % 8, InputDuplications[i].IsNegation);
            }

            #region Physical NCs
            // Eight flags per byte, in bytes 1 to 8 of page 104, at the positions the reader uses.
            for (int i = 0; i < PhysicalNCConfigs.Length; i++)
            {
                BitUtils.ToggleBit(ref result[104][i / 8 + 1], i % 8, PhysicalNCConfigs[i].Prop);
            }
            #endregion
            #region WSM

            int wsmConfigStart = PagesToFetchGeneralConfig; 

            int wsmTrackIndex = 0;

            // Same 16-page block layout as the read side, starting at page 105.
            foreach(var device in WsmModulesConfiguration.Split(8))
            {
                int startPage = wsmConfigStart + wsmTrackIndex;

                for (int i = 0; i < device.Length; i++)
                {
                    for (int j = 0; j <= 15; j++)
                    {
                        // Slots past a track's list get number 255 and a cleared negation bit,
                        // which the reader skips. A track with three duplications fills slots 0 to
                        // 2 and pads slots 3 to 15; entries beyond 16 are not written.
                        if (j < device[i].LogicalPointDuplications.Count)
                        {
                            result[startPage + i][j + 1] = device[i].LogicalPointDuplications[j].Number;
                            BitUtils.ToggleBit(ref result[startPage + 8][2 * i + j / 8 + 1], j % 8, device[i].LogicalPointDuplications[j].IsNegation);
                        }
                        else
                        {
                            result[startPage + i][j + 1] = 255;
                            BitUtils.ClearBit(ref result[startPage + 8][2 * i + j / 8 + 1], j % 8);
                        }
                    }

                    // Delays and times go to byte 1 + 2i of pages +9 to +12, and flags to byte 1 +
                    // 2i of page +13, bit for bit as decoded.
                    Translator.InsertUInt16(device[i].ExcitementDelay, result[startPage + 9], 1 + i * 2);
                    Translator.InsertUInt16(device[i].VanishDelay, result[startPage + 10], 1 + i * 2);

                    Translator.InsertUInt16(device[i].MinimumExcitementTime, result[startPage + 11], 1 + i * 2);
                    Translator.InsertUInt16(device[i].MaximumExcitementTime, result[startPage + 12], 1 + i * 2);

                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 0, device[i].UseExcitementDelay);
                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 1, device[i].UseVanishDelay);

                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 2, device[i].UseMinimumExcitementTime);
                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 3, device[i].UseMaximumExcitementTime);

                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 4, device[i].HoldTillCancel);

                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 5, device[i].AdditionalFlagOne);
                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 6, device[i].AdditionalFlagTwo);

                    BitUtils.ToggleBit(ref result[startPage + 13][1 + 2 * i], 7, device[i].IsNormallyClosed);
                }

                wsmTrackIndex += 16;
            }
            #endregion
            #region IEC

            // Same four enable pages and four negation pages, starting at 152, as the read side.
            int iecConfigStart = 152;

            for (int i = 0; i < GIProcessDefinitions.Count; i++)
            {
                BitUtils.ToggleBit(ref result[iecConfigStart + i / 128][1 + (i / 8) % 16], i % 8, GIProcessDefinitions[i].Enabled);
                BitUtils.ToggleBit(ref result[iecConfigStart + 4 + i / 128][1 + (i / 8) % 16], i % 8, GIProcessDefinitions[i].Negated);
            }


            // The 511 points fill indices 0 to 510. Index 511 would be page 155 or 159, byte 16,
            // bit 7, so these lines set that remaining bit to false on both the enable and the
            // negation pages.
            BitUtils.ToggleBit(ref result[iecConfigStart + 3][1 + 15], 7, false);
            BitUtils.ToggleBit(ref result[iecConfigStart + 7][1 + 15], 7, false);

            #endregion

            #region Alarms

            for (int i = 0; i < AlarmConfigurations.Count; i++)
            {
                // All 32 slots are first reset to 255, then the slots an alarm actually has get
                // written.
                for (int j = 0; j < 32; j++)
                {
                    result[48 + j / 16 + i * 2][1 + j % 16] = 255;
                }

                // Numbers are written in list order from slot 0, so the device gets the alarm's
                // points packed at the front, with 255 after them.
                ForEach.Indexed(AlarmConfigurations[i].LogicalPointDuplications, (duplication, j) =>
                {
                    result[48 + j / 16 + i * 2][1 + j % 16] = duplication.Number;
                });
            }
            #endregion
            #region Text

            // Labels return to the two-page slots the reader used: Header, localization, the
            // transformers, then each field header.
            int configPage = NumConfigurationHalfPages;

            StandardLabelTranslator.TranslateCopy(Header, 16, 1, new byte[][] { result[configPage], result[configPage + 1] });
            StandardLabelTranslator.TranslateCopy(LocalizationLabel, 16, 1, new byte[][] { result[configPage + 2], result[configPage + 3] });

            StandardLabelTranslator.TranslateCopy(TransformatorOneLabel, 16, 1, new byte[][] { result[configPage + 4], result[configPage + 5] });
            StandardLabelTranslator.TranslateCopy(TransformatorTwoLabel, 16, 1, new byte[][] { result[configPage + 6], result[configPage + 7] });

            for (int i = 0; i < Fields.Count; i++)
            {
                StandardLabelTranslator.TranslateCopy(Fields[i].Header, 16, 1, new byte[][] { result[2 * i + configPage + 8], result[2 * i + configPage + 9] });
            }

            #endregion

            return result;
        }

        #endregion

        #region IHasAdditionalLabels

        /// <summary>
        /// Yields the nine field headers, then the localization, transformer 1 and transformer 2
        /// labels. The device Header is not part of this sequence, and InsertAdditionalLabels
        /// consumes the same order.
        /// </summary>
        public IEnumerable<string> EnumerateAdditionalLabels()
        {
            foreach (var item in Fields)
            {
                yield return item.Header;
            }

            yield return LocalizationLabel;
            yield return TransformatorOneLabel;
            yield return TransformatorTwoLabel;
        }

        /// <summary>
        /// Assigns labels in EnumerateAdditionalLabels order and returns how many were used.
        /// Example: ten labels fill the nine field headers and the localization label, leave both
        /// transformer labels unchanged, and return 10. Labels beyond the twelfth are ignored.
        /// </summary>
        public int InsertAdditionalLabels(IEnumerable<string> labels)
        {
            var collection = labels.ToArray();
            int index = 0;

            for (int i = 0; i < Fields.Count && index < collection.Length; i++)
            {
                Fields[i].Header = collection[index++];
            }

            if (index < collection.Length) LocalizationLabel = collection[index++];
            if (index < collection.Length) TransformatorOneLabel = collection[index++];
            if (index < collection.Length) TransformatorTwoLabel = collection[index++];

            return index;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Converts the decoded presence list into Position records lazily. An entry whose Name
        /// equals "Zasilacz", ignoring case, is mapped to MPW_Model; any other entry keeps its
        /// runtime type.
        /// </summary>
        private IEnumerable<Position> TranslateLayoutIn(List<byte[]> data)
        {
            var parsed = CZAZSZLogicalTreeFetcherStrategy.TranslateHybridPresenceList(data);

            foreach (var configObject in parsed)
            {
                yield return new Position()
                {
                    Address = configObject.Address,
                    CaseNumber = configObject.CaseNumber,
                    IsDouble = configObject.IsDouble,
                    Module = (string.Compare(configObject.Name, "Zasilacz", true) == 0) ? typeof(MPW_Model) : configObject.GetType()
                };
            }
        }

        /// <summary>
        /// Yields 24 tracks, with module 1 to 8 as the outer loop and track 1 to 3 as the inner
        /// loop. The byte passed is module * track; for example, module 3, track 2 gives 6.
        /// </summary>
        private IEnumerable<SOLVATIXTrack> CreateWsmTracksConfiguration()
        {
            foreach (var module in Enumerable.Range(1, 8))
            {
                foreach (var track in Enumerable.Range(1, 3))
                {
                    yield return new SOLVATIXTrack(this, $"WSM {module} - Tor {track}", (byte)(module * track));

                }
            }
        }

        /// <summary>
        /// Builds 511 points with consecutive ids from 0. First come 32 state points (four sources
        /// times eight states), then 32 alarms, then 64 points each for input, output and WSM
        /// module tracks, then 255 logic points. A point's position in this sequence is the bit
        /// index the Translate methods use, so inserting a point shifts every later bit.
        /// </summary>
        private IEnumerable<IECPoint> CreateIECPointsCollection()
        {
            int currentId = 0;

            string[] ZSZState = new[]
            {
                " - działanie kryterium różnicowo-prądowego faza 1",
                " - działanie kryterium różnicowo-prądowego faza 2",
                " - działanie kryterium różnicowo-prądowego faza 3",

                " - działanie kryterium porównawczo fazowego faza 1",
                " - działanie kryterium porównawczo fazowego faza 2",
                " - działanie kryterium porównawczo fazowego faza 3",

                " - uchyb",
                " - brak uchybu"
            };

            foreach (var source in new[] { "Sekcja 1", "Suma", "Sekcja 2", "STW" })
            {
                foreach (var val in ZSZState)
                {
                    yield return new IECPoint(currentId++, source + val);
                }
            }

            for (int i = 1; i <= 32; i++)
            {
                yield return new IECPoint(currentId++, $"Alarm {i}");
            }

            for (int i = 1; i <= 8; i++)
            {
                for (int j = 1; j <= 8; j++)
                {
                    yield return new IECPoint(currentId++, $"Moduł wejść {i} - Tor {j}");
                }
            }

            for (int i = 1; i <= 8; i++)
            {
                for (int j = 1; j <= 8; j++)
                {
                    yield return new IECPoint(currentId++, $"Moduł wyjść {i} - Tor {j}");
                }
            }

            for (int i = 1; i <= 8; i++)
            {
                for (int j = 1; j <= 8; j++)
                {
                    yield return new IECPoint(currentId++, $"Moduł WSM {i} - Tor {j}");
                }
            }

            // Reads the OUTPUT logic points again. Each number from 0 to 254 takes its database
            // description, or "Punkt logiczny" with the number plus 1 when nothing matches, so
            // this part always yields 255 points.
            var logicPoints = IxvoNixDatabaseConnection.ReadLogicPoints(nameof(ZSZ_MLG),
                LOGIC_POINT_TYPE.OUTPUT).ToList();

            for (int i = 0; i < 255; i++)
            {
                var lp = logicPoints
                    .FirstOrDefault(x => x.Number == i);

                if (lp != null)
                {
                    yield return new IECPoint(currentId++, lp.Description);
                }
                else
                {
                    yield return new IECPoint(currentId++, $"Punkt logiczny {i + 1}");
                }
            }
        }

        /// <summary>
        /// Exposes the WSM tracks as logic point managers; the array is a snapshot, so tracks added
        /// to the list later are not included.
        /// </summary>
        public IEnumerable<IUsesLogicPointsDuplication> GetLogicPointManagers()
        {
            return WsmModulesConfiguration.ToArray();
        } 
        #endregion
    }
}
