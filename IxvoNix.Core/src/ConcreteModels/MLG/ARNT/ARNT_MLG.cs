/*
 * Converts between a list of raw byte pages and the typed settings of one device, in both
 * directions. Pages are indexed by number, and bytes 1 to 15 of each page carry values. Initialize
 * must run before either Translate method, because it creates the calendar, the criteria and
 * option lists, the ports and the logic point templates that both directions index. Translate(raw)
 * fills the properties and rebuilds LogicPointDefinitions from the pages. Translate() starts from
 * a copy of Basis, writes the same positions back and puts the calendar strategy's lines from page
 * 48 on. The two offset flags are tied to the calendar, and changing either one shifts the target
 * voltage of every calendar entry.
 */
using System.Collections.Generic;
using System;

using Common.Library;

using Newtonsoft.Json;

using IxvoNix.Core.DataIO.IOStrategies.DeviceSpecific;
using IxvoNix.Core.ConnectionPorts.Strategies;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarReadStrategies;
using System.Linq;



namespace IxvoNix.Core.ConcreteModels.MLG.ARNT
{
    public class ARNT_MLG : MLGBase
    {
        #region fields
        /// <summary>
        /// Sixteen options fill the two flag bytes raw[45][14] and raw[45][15]: i / 8 picks the
        /// byte and i % 8 picks the bit.
        /// </summary>
        private const int NUMBER_OF_OPTIONS = 16;
        private SignalType inputSignalType = SignalType.Analog_4_20;
        private SignalType outputSignalType = SignalType.Analog_4_20;
        #endregion

        #region public properties
        #region device-type specific
        ARNT_TRANSFORMATOR_TYPE trafType;
        public ARNT_TRANSFORMATOR_TYPE TrafType { get =>trafType; set => SetProperty(ref trafType, value); }

        ARNTCalendar calendar;
        public ARNTCalendar Calendar { get => calendar; set => SetProperty(ref calendar, value); }

        List<TransformerMeasurementSettings> transformerMeasurementSettings;
        public List<TransformerMeasurementSettings> TransformerMeasurementSettings { get => transformerMeasurementSettings; set => SetProperty(ref transformerMeasurementSettings, value); }

        double delayFromVoltageDecrease;
        public double DelayFromVoltageDecrease { get => delayFromVoltageDecrease; set => SetProperty(ref delayFromVoltageDecrease, value); }

        double delayFromVoltageIncrease;
        public double DelayFromVoltageIncrease { get => delayFromVoltageIncrease; set => SetProperty(ref delayFromVoltageIncrease, value); }

        double delayFromCurrentIncrease;
        public double DelayFromCurrentIncrease { get => delayFromCurrentIncrease; set => SetProperty(ref delayFromCurrentIncrease, value); }

        bool blockadeVoltageDecrease;
        public bool BlockadeVoltageDecrease { get => blockadeVoltageDecrease; set => SetProperty(ref blockadeVoltageDecrease, value); }

        bool blockadeVoltageIncrease;
        public bool BlockadeVoltageIncrease { get => blockadeVoltageIncrease; set => SetProperty(ref blockadeVoltageIncrease, value); }

        bool blockadeCurrent;
        public bool BlockadeCurrent { get => blockadeCurrent; set => SetProperty(ref blockadeCurrent, value); }

        byte tpMax;
        public byte TpMax { get => tpMax; set => SetProperty(ref tpMax, value); }

        byte tpMin;
        public byte TpMin { get => tpMin; set => SetProperty(ref tpMin, value); }

        byte tnMax;
        public byte TnMax { get => tnMax; set => SetProperty(ref tnMax, value); }

        byte tnMin;
        public byte TnMin { get => tnMin; set => SetProperty(ref tnMin, value); }

        byte iecVoltageDividerIndex;
        public byte IECVoltageDividerIndex { get => iecVoltageDividerIndex; set => SetProperty(ref iecVoltageDividerIndex, value); }

        List<PrimitiveTypeBindingHelper<byte>> criteria;
        public List<PrimitiveTypeBindingHelper<byte>> Criteria { get => criteria; set => SetProperty(ref criteria, value); }

        List<PrimitiveTypeBindingHelper<bool>> criteriaBlockades;
        public List<PrimitiveTypeBindingHelper<bool>> CriteriaBlockades { get => criteriaBlockades; set => SetProperty(ref criteriaBlockades, value); }

        byte impulseTimeUp;
        public byte ImpulseTimeUp { get => impulseTimeUp; set => SetProperty(ref impulseTimeUp, value); }

        byte impulseTimeDown;
        public byte ImpulseTimeDown { get => impulseTimeDown; set => SetProperty(ref impulseTimeDown, value); }

        byte regulationTimeLeft;
        public byte RegulationTimeLeft { get => regulationTimeLeft; set => SetProperty(ref regulationTimeLeft, value); }

        byte regulationTimeRight;
        public byte RegulationTimeRight { get => regulationTimeRight; set => SetProperty(ref regulationTimeRight, value); }

        byte engineUpTime;
        public byte EngineUpTime { get => engineUpTime; set => SetProperty(ref engineUpTime, value); }

        SourceType inputSourceType;
        public SourceType InputSourceType { get => inputSourceType; set => SetProperty(ref inputSourceType, value); }

        SourceType outputSourceType;
        public SourceType OutputSourceType { get => outputSourceType; set => SetProperty(ref outputSourceType, value); }

        CodeType inputCodeType;
        public CodeType InputCodeType { get => inputCodeType; set => SetProperty(ref inputCodeType, value); }

        CodeType outputCodeType;
        public CodeType OutputCodeType { get => outputCodeType; set => SetProperty(ref outputCodeType, value); }

        public SignalType InputSignalType { get => inputSignalType; set => SetProperty(ref inputSignalType, value); }

        public SignalType OutputSignalType { get => outputSignalType; set => SetProperty(ref outputSignalType, value); }

        bool hookMemory;
        public bool HookMemory { get => hookMemory; set => SetProperty(ref hookMemory, value); }

        byte hookOMax;
        public byte HookOMax { get => hookOMax; set => SetProperty(ref hookOMax, value); }

        byte hookOMin;
        public byte HookOMin { get => hookOMin; set => SetProperty(ref hookOMin, value); }

        byte hookSMax;
        public byte HookSMax { get => hookSMax; set => SetProperty(ref hookSMax, value); }

        byte hookSMin;
        public byte HookSMin { get => hookSMin; set => SetProperty(ref hookSMin, value); }

        bool offsetTwentyFiveKV;
        /// <summary>
        /// OffsetSettingsChanged runs on every assignment, even when the value is unchanged. In
        /// that case the shift is zero, but the lower bound is still applied and Entries is
        /// replaced.
        /// </summary>
        public bool OffsetTwentyFiveKV { get => offsetTwentyFiveKV; set { SetProperty(ref offsetTwentyFiveKV, value); OffsetSettingsChanged(); } }

        bool offsetTenKV;
        public bool OffsetTenKV { get => offsetTenKV; set { SetProperty(ref offsetTenKV, value); OffsetSettingsChanged(); } }

        List<PrimitiveTypeBindingHelper<bool>> options;
        public List<PrimitiveTypeBindingHelper<bool>> Options { get => options; set => SetProperty(ref options, value); }
        #endregion

        /// <summary>
        /// Plain auto-property with no change notification; Initialize creates it around this
        /// instance.
        /// </summary>
        public CalendarDataStrategy CalendarStrategy { get; set; }

        #endregion

        #region constructor
        /// <summary>
        /// Used by Newtonsoft.Json for deserialization; only the base constructor runs here, not
        /// Initialize.
        /// </summary>
        [JsonConstructor]
        private ARNT_MLG() : base() { }

        public ARNT_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        /// <summary>
        /// Calls base.Initialize first, then replaces the device-specific state. Calling it again
        /// discards any values already read.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            DeviceBindingType = BINDING_TYPE.LOGIC_POINTS_ONLY;
            // init device specific properties
            FetcherStrategy = new ARNTConfigurationFetcher();
            Calendar = new ARNTCalendar();
            CalendarStrategy = new CalendarDataStrategy(this);

            Criteria = new List<PrimitiveTypeBindingHelper<byte>>();
            CriteriaBlockades = new List<PrimitiveTypeBindingHelper<bool>>();
            TransformerMeasurementSettings = new List<TransformerMeasurementSettings>();
            // Exactly two entries are needed, because both Translate methods index [0] and [1].
            TransformerMeasurementSettings.Add(new TransformerMeasurementSettings());
            TransformerMeasurementSettings.Add(new TransformerMeasurementSettings());
            // Six criteria and six blockades match the six bytes raw[44][1..6] and the six low
            // bits of raw[44][7].
            for (int i = 0; i < 6; i++)
            {
                Criteria.Add(new PrimitiveTypeBindingHelper<byte>());
                CriteriaBlockades.Add(new PrimitiveTypeBindingHelper<bool>());
            }
            Options = new List<PrimitiveTypeBindingHelper<bool>>(NUMBER_OF_OPTIONS);
            for (int i = 0; i < NUMBER_OF_OPTIONS; i++)
            {
                Options.Add(new PrimitiveTypeBindingHelper<bool>());
            }

            // Ports are cleared and added in a fixed order, and that order is the list passed to
            // MultiprocessorPortsTranslatorStrategy in both directions.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 1 - Światłowód" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 2 - Światłowód" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 3 - RS485" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 4 - RS485" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 5 - RS485" });
            CommPorts.Add(new ComboCommPort { Name = "Port Komunikacyjny 6 - " });
            CommPorts.Add(new USBCommPort { Name = "Port Komunikacyjny 7 - USB", DevicePhysicalAddress = 6 });
            // These templates bound the page scan in both Translate methods. Enumerable.Max and
            // Min throw on an empty list, so at least one INPUT point must come back for this
            // device type.
            _points = IxvoNixDatabaseConnection.ReadLogicPoints("ARNT_MLG", LOGIC_POINT_TYPE.INPUT).ToList();
        }
        #endregion

        #region translation
        private List<LogicPointDefinition> _points;
        /// <summary>
        /// Needs pages up to at least 253 for the calendar copy, plus pages up to the highest
        /// template page + 4 for the bit masks.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            LogicPointDefinitions.Clear();
            // BitConverter.ToString joins the bytes with dashes, which are then removed. For
            // example, 0x12, 0xAB, 0x05 becomes "12AB05".
            SerialNumber = BitConverter.ToString(new byte[] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);
            MultiprocessorPortsTranslatorStrategy.TranslateIn(raw, CommPorts);
            IECVoltageDividerIndex = raw[4][12];
            TrafType = (ARNT_TRANSFORMATOR_TYPE)raw[42][1];
            // Delta is stored in units of ten, so a byte of 12 reads as 120.
            TransformerMeasurementSettings[0].Delta = raw[42][2] * 10;
            TransformerMeasurementSettings[1].Delta = raw[42][3] * 10;

            // BitConverter.ToUInt16 uses the machine's byte order. On little-endian hardware 0x2C,
            // 0x01 gives 300, which is stored as 3000. Current values are not scaled.
            TransformerMeasurementSettings[0].VoltageBigger = BitConverter.ToUInt16(new byte[] { raw[42][7], raw[42][8] }, 0) * 10;
            TransformerMeasurementSettings[0].VoltageSmaller = BitConverter.ToUInt16(new byte[] { raw[42][9], raw[42][10] }, 0) * 10;
            TransformerMeasurementSettings[0].CurrentBigger = BitConverter.ToUInt16(new byte[] { raw[42][11], raw[42][12] }, 0);
            TransformerMeasurementSettings[1].VoltageBigger = BitConverter.ToUInt16(new byte[] { raw[42][13], raw[42][14] }, 0) * 10;
            // This value spans two pages: the last byte of page 42 and the first byte of page 43.
            TransformerMeasurementSettings[1].VoltageSmaller = BitConverter.ToUInt16(new byte[] { raw[42][15], raw[43][1] }, 0) * 10;
            TransformerMeasurementSettings[1].CurrentBigger = BitConverter.ToUInt16(new byte[] { raw[43][2], raw[43][3] }, 0);
            RegulationTimeLeft = raw[43][8];
            RegulationTimeRight = raw[43][9];
            // The delays are stored in tenths, so 25 reads as 2.5.
            DelayFromVoltageDecrease = raw[43][4] / 10.0;
            DelayFromVoltageIncrease = raw[43][5] / 10.0;
            DelayFromCurrentIncrease = raw[43][6] / 10.0;
            BlockadeVoltageDecrease = BitUtils.IsBitSet(raw[43][7], 0);
            BlockadeVoltageIncrease = BitUtils.IsBitSet(raw[43][7], 1);
            BlockadeCurrent = BitUtils.IsBitSet(raw[43][7], 2);
            TpMax = raw[43][10];
            TpMin = raw[43][11];
            TnMax = raw[43][12];
            TnMin = raw[43][13];
            for (int i = 0; i < 6; i++)
            {
                Criteria[i].Prop = raw[44][i + 1];
                CriteriaBlockades[i].Prop = BitUtils.IsBitSet(raw[44][7], i);
            }
            HookOMin = raw[44][9];
            HookOMax = raw[44][10];
            HookSMin = raw[44][11];
            HookSMax = raw[44][12];
            ImpulseTimeUp = raw[44][13];
            ImpulseTimeDown = raw[44][14];
            EngineUpTime = raw[44][15];
            // The flag is inverted: a clear bit 0 means HookMemory is true.
            HookMemory = !BitUtils.IsBitSet(raw[45][1], 0);

            // One byte per direction encodes both the source and its kind. Values above 4 mean
            // ANALOG and store the byte as SignalType; otherwise the source is DIGITAL and the
            // byte becomes a CodeType. The other field is set to NONE or none. For example, 3
            // gives DIGITAL, CodeType 3 and SignalType.none.
            InputSourceType = raw[45][2] > 4 ? SourceType.ANALOG : SourceType.DIGITAL;
            OutputSourceType = raw[45][3] > 4 ? SourceType.ANALOG : SourceType.DIGITAL;
            InputCodeType = InputSourceType != SourceType.DIGITAL ? CodeType.NONE : (CodeType)raw[45][2];
            OutputCodeType = OutputSourceType != SourceType.DIGITAL ? CodeType.NONE : (CodeType)raw[45][3];
            InputSignalType = InputSourceType != SourceType.ANALOG ? SignalType.none : (SignalType)raw[45][2];
            OutputSignalType = OutputSourceType != SourceType.ANALOG ? SignalType.none : (SignalType)raw[45][3];
            // These setters fire OffsetSettingsChanged, which shifts the entries already in
            // Calendar before the new calendar pages are read below.
            OffsetTwentyFiveKV = BitUtils.IsBitSet(raw[42][4], 0);
            OffsetTenKV = BitUtils.IsBitSet(raw[42][4], 1);
            LogicPointDefinitions = new SafeObservableCollection<LogicPointDefinition>();
            // Scans each page between the lowest and highest template page. A byte of 0xFF marks
            // an unassigned point, and the page four pages further on holds the bit mask for that
            // byte.
            var maxPage = _points.Max(x => x.Page);
            var minPage = _points.Min(x => x.Page);
            for (int i = minPage; i <= maxPage; i++)
            {
                for (int j = 1; j <= 15; j++)
                {
                    if (raw[i][j] != 0xFF)
                    {
                        // Only positions with a template produce a definition. The template is
                        // deep-cloned so that _points itself is never changed.
                        var logic = _points.FirstOrDefault(x => x.Page == i && x.ByteOrder == j);
                        if (logic != null)
                        {
                            var def = Cloner.DeepClone(logic);
                            def.Address = raw[i][j];
                            // Bitpos is the one-based index of the lowest set bit in the mask four
                            // pages below: x & -x isolates it, so a mask of 0x08 gives log2(8)+1 =
                            // 4; a zero mask has no set bit, so the definition's Bitpos is kept.
                            if (raw[i + 4][j] != 0)
                                def.Bitpos = Convert.ToByte(Math.Log((raw[i + 4][j] & (-raw[i + 4][j])), 2) + 1);
                            LogicPointDefinitions.Add(def);
                        }
                    }
                }
            }
            // For example, option 10 reads bit 2 of raw[45][15].
            for (int i = 0; i < Options.Count; i++)
            {
                Options[i].Prop = BitUtils.IsBitSet(raw[45][14 + i / 8], i % 8);
            }
            Calendar.CalendarType = (CalendarEnums.CALENDAR_TYPE)raw[42][6];
            Calendar.FetchedCalendarType = Calendar.CalendarType;
            // The offset is 25 for the first flag plus 10 for the second. Both set gives 35;
            // neither gives 0.
            Calendar.Offset = Convert.ToInt32(OffsetTwentyFiveKV) * 25 + Convert.ToInt32(OffsetTenKV) * 10;
            var data = new List<byte[]>();
            // Pages 48 to 253 inclusive, 206 pages in all, are handed to the calendar strategy in
            // order.
            for (int i = 48; i <= 253; i++)
            {
                data.Add(raw[i]);
            }
            CalendarStrategy.Translate(data);
        }

        /// <summary>
        /// Bytes that are not written below keep their values from the deep copy of Basis, so the
        /// original list is never modified.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> result = Cloner.DeepClone(Basis);

            // Writes the serial back into the same three bytes that Translate(raw) read it from.
            byte[] serial = SerialNumber.FromBase16String(2);
            result[1][13] = serial[0];
            result[1][14] = serial[1];
            result[1][15] = serial[2];
            // Takes the first four bytes of each of the first two password arrays and puts them
            // into bytes 3 to 10 of page 1.
            List<byte[]> passwords = AccessService.GetPasswords(this);
            result[1][3] = passwords[0][0];
            result[1][4] = passwords[0][1];
            result[1][5] = passwords[0][2];
            result[1][6] = passwords[0][3];
            result[1][7] = passwords[1][0];
            result[1][8] = passwords[1][1];
            result[1][9] = passwords[1][2];
            result[1][10] = passwords[1][3];
            MultiprocessorPortsTranslatorStrategy.TranslateOut(result, CommPorts);
            result[4][12] = IECVoltageDividerIndex;
            // ToggleBit sets or clears a single bit from a bool and leaves the other bits as they
            // were in Basis.
            BitUtils.ToggleBit(ref result[42][4], 0, OffsetTwentyFiveKV);
            BitUtils.ToggleBit(ref result[42][4], 1, OffsetTenKV);
            result[42][1] = (byte)trafType;
            // Divides by ten and casts to byte, which drops any remainder: 125 is written as 12
            // and reads back as 120.
            result[42][2] = (byte)(TransformerMeasurementSettings[0].Delta / 10);
            result[42][3] = (byte)(TransformerMeasurementSettings[1].Delta / 10);
            result[42].InsertUInt16((ushort)(TransformerMeasurementSettings[0].VoltageBigger / 10), 7, Endianness.Little);
            result[42].InsertUInt16((ushort)(TransformerMeasurementSettings[0].VoltageSmaller / 10), 9, Endianness.Little);
            result[42].InsertUInt16((ushort)TransformerMeasurementSettings[0].CurrentBigger, 11, Endianness.Little);
            result[42].InsertUInt16((ushort)(TransformerMeasurementSettings[1].VoltageBigger / 10), 13, Endianness.Little);
            // This is the value that spans two pages. It is split with BitConverter.GetBytes, in
            // machine byte order, to mirror the read.
            var voltageSmallerBytes = BitConverter.GetBytes((ushort)(TransformerMeasurementSettings[1].VoltageSmaller / 10));
            result[42][15] = voltageSmallerBytes[0];
            result[43][1] = voltageSmallerBytes[1];
            result[43].InsertUInt16((ushort)TransformerMeasurementSettings[1].CurrentBigger, 2, Endianness.Little);
            // Converts to tenths and casts to byte, which truncates: 2.57 becomes 25.
            result[43][4] = (byte)(DelayFromVoltageDecrease * 10);
            result[43][5] = (byte)(DelayFromVoltageIncrease * 10);
            result[43][6] = (byte)(DelayFromCurrentIncrease * 10);
            BitUtils.ToggleBit(ref result[43][7], 0, BlockadeVoltageDecrease);
            BitUtils.ToggleBit(ref result[43][7], 1, BlockadeVoltageIncrease);
            BitUtils.ToggleBit(ref result[43][7], 2, BlockadeCurrent);
            result[43][8] = (byte)RegulationTimeLeft;
            result[43][9] = (byte)RegulationTimeRight;
            result[43][10] = (byte)TpMax;
            result[43][11] = (byte)TpMin;
            result[43][12] = (byte)TnMax;
            result[43][13] = (byte)TnMin;
            for (int i = 0; i < 6; i++)
            {
                result[44][i + 1] = (byte)Criteria[i].Prop;
                BitUtils.ToggleBit(ref result[44][7], i, CriteriaBlockades[i].Prop);
            }
            result[44][9] = (byte)HookOMin;
            result[44][10] = (byte)HookOMax;
            result[44][11] = (byte)HookSMin;
            result[44][12] = (byte)HookSMax;
            result[44][13] = (byte)ImpulseTimeUp;
            result[44][14] = (byte)ImpulseTimeDown;
            result[44][15] = (byte)EngineUpTime;
            // Mirrors the inverted read, so a true HookMemory clears bit 0.
            BitUtils.ToggleBit(ref result[45][1], 0, !HookMemory);
            // Writes the code type for a DIGITAL source and the signal type otherwise, which
            // reverses the split made when reading.
            result[45][2] = InputSourceType == SourceType.DIGITAL ? (byte)InputCodeType : (byte)InputSignalType;
            result[45][3] = OutputSourceType == SourceType.DIGITAL ? (byte)OutputCodeType : (byte)OutputSignalType;
            
            var maxPage = _points.Max(x => x.Page);
            var minPage = _points.Min(x => x.Page);
            // Each template position is written from the definition with the same Name. Its
            // address goes to page i, and a single-bit mask goes to page i + 4 at Bitpos - 1, so
            // Bitpos 4 sets bit 3 (0x08). Without a match, the address becomes 0xFF and the mask
            // is zeroed. Positions without a template keep their Basis bytes.
            for (int i = minPage; i <= maxPage; i++)
            {
                for (int j = 1; j <= 15; j++)
                {
                    var def = (LogicPointDefinition)_points.Find(x => x.Page == i && x.ByteOrder == j)?.Clone();
                    if (def != null)
                    {
                        var logic = LogicPointDefinitions.FirstOrDefault(x => x.Name == def.Name);
                        if (logic != null)
                        {
                            result[i][j] = logic.Address;
                            result[i + 4][j] = 0;
                            BitUtils.SetBit(ref result[i + 4][j], logic.Bitpos-1);
                        }
                        else
                        {
                            result[i][j] = 0xFF;
                            result[i + 4][j] = 0;
                        }
                    }
                }
            }
            
            // Both option bytes are zeroed first, so all sixteen bits come only from Options.
            result[45][14] = 0;
            result[45][15] = 0;
            for (int i = 0; i < Options.Count; i++)
            {
                BitUtils.ToggleBit(ref result[45][14 + i / 8], i % 8, Options[i].Prop);   
            }
            // Only CalendarType is written back; FetchedCalendarType stays a record of what was
            // read.
            result[42][6] = (byte)Calendar.CalendarType;
            // The strategy's lines overwrite pages from 48 on, one page per line. How far they
            // reach depends on how many lines it returns.
            List<byte[]> calLines = CalendarStrategy.Translate();
            var ind = 48;
            foreach (var line in calLines)
            {
                result[ind++] = line;
            }
            return result;
        }

        /// <summary>
        /// The old offset is read before Calendar.Offset is updated, and each entry is shifted by
        /// the difference times ten. For example, going from 25 to 35 adds 100. LimitToRange is
        /// then applied with a lower bound of the new offset times ten. Assigning a new collection
        /// raises a single change for Entries. When Calendar is still null, as before Initialize,
        /// nothing happens.
        /// </summary>
        private void OffsetSettingsChanged()
        {
            if (Calendar != null)
            {
                var newOffset = Convert.ToInt32(OffsetTwentyFiveKV) * 25 + Convert.ToInt32(OffsetTenKV) * 10;
                var oldOffset = Calendar.Offset;
                var entries = Calendar.Entries.ToArray();
                foreach (var entry in entries)
                {
                    entry.TargetVoltage = (entry.TargetVoltage + (-oldOffset + newOffset) * 10).LimitToRange(newOffset * 10, Int32.MaxValue);
                }
                Calendar.Entries = new SafeObservableCollection<CalendarEntry>(entries);
                Calendar.Offset = newOffset;
            }
        }
        #endregion
    }



}
