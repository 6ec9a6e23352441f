/*
 * Converts the device configuration between observable properties and a list of byte pages, in
 * both directions with one shared layout. Initialize must run first: it builds the seven ports,
 * the two Sections, the A/B bit arrays, the three communication function and remote address slots
 * and the Modbus converter configuration. Both Translate methods index into these objects.
 * Translate(raw) reads the pages into them in place. Translate() writes them onto a deep copy of
 * Basis and returns that copy. The offsets written in this class never use byte 0 of a page, and
 * any offset change must be made in both methods.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConnectionPorts.Strategies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.ASD2
{
    public class ASD2_MLG : RemoteControlMLGBase
    {
        #region Constants

        /// <summary>
        /// Number of flag bits packed into each of page 2 bytes 14 (ABits) and 15 (BBits), one per
        /// bit of a byte.
        /// </summary>
        private const int A_B_BITS_COUNT = 8;

        #endregion

        #region Fields

        /// <summary>
        /// Each of these scalar fields mirrors one byte of page 2, bytes 1 to 13 in declaration
        /// order; the double ones are stored on the page in tenths.
        /// </summary>
        private int sectorsAmount;
        private bool connector;
        private int ressistorSwitchTime;
        private double measurementTime;
        private int converterAmountSectionOne;
        private int converterAmountSectionTwo;
        private bool sendCoilsGI;
        private bool sendCoilsLP;
        private int asymmetryUP;
        private int asymmetryAL;
        private double acceptableAsymmetry;
        private double localizatorThreshold;
        private double asymmetryLevelForDifferent;

        /// <summary>
        /// All arrays here are sized by Initialize; Translate(raw) only fills their elements in
        /// place and never reallocates them.
        /// </summary>
        private PrimitiveTypeBindingHelper<bool>[] aBits;
        private PrimitiveTypeBindingHelper<bool>[] bBits;
        private Section[] sections;
        private PrimitiveTypeBindingHelper<CommunicationFunction>[] communicationFunctions;
        private PrimitiveTypeBindingHelper<byte>[] remoteAddresses;
        private byte iecVoltageDividerIndex;

        #endregion

        #region Properties

        public int SectorsAmount { get { return sectorsAmount; } set { SetProperty(ref sectorsAmount, value); } }
        public bool Connector { get { return connector; } set { SetProperty(ref connector, value); } }
        public int RessistorSwitchTime { get { return ressistorSwitchTime; } set { SetProperty(ref ressistorSwitchTime, value); } }
        public double MeasurementTime { get { return measurementTime; } set { SetProperty(ref measurementTime, value); } }
        public int ConverterAmountSectionOne { get { return converterAmountSectionOne; } set { SetProperty(ref converterAmountSectionOne, value); } }
        public int ConverterAmountSectionTwo { get { return converterAmountSectionTwo; } set { SetProperty(ref converterAmountSectionTwo, value); } }
        public bool SendCoilsGI { get { return sendCoilsGI; } set { SetProperty(ref sendCoilsGI, value); } }
        public bool SendCoilsLP { get { return sendCoilsLP; } set { SetProperty(ref sendCoilsLP, value); } }
        public int AsymmetryUP { get { return asymmetryUP; } set { SetProperty(ref asymmetryUP, value); } }
        public int AsymmetryAL { get { return asymmetryAL; } set { SetProperty(ref asymmetryAL, value); } }
        public double AcceptableAsymmetry { get { return acceptableAsymmetry; } set { SetProperty(ref acceptableAsymmetry, value); } }
        public double LocalizatorThreshold { get { return localizatorThreshold; } set { SetProperty(ref localizatorThreshold, value); } }
        public double AsymmetryLevelForDifferent { get { return asymmetryLevelForDifferent; } set { SetProperty(ref asymmetryLevelForDifferent, value); } }

        public PrimitiveTypeBindingHelper<bool>[] ABits { get { return aBits; } set { SetProperty(ref aBits, value); } }
        public PrimitiveTypeBindingHelper<bool>[] BBits { get { return bBits; } set { SetProperty(ref bBits, value); } }
        public Section[] Sections { get { return sections; } set { SetProperty(ref sections, value); } }
        public PrimitiveTypeBindingHelper<CommunicationFunction>[] CommunicationFunctions { get { return communicationFunctions; } set { SetProperty(ref communicationFunctions, value); } }
        public PrimitiveTypeBindingHelper<byte>[] RemoteAddresses { get { return remoteAddresses; } set { SetProperty(ref remoteAddresses, value); } }
        public byte IECVoltageDividerIndex { get { return iecVoltageDividerIndex; } set { SetProperty(ref iecVoltageDividerIndex, value); } }
        /// <summary>
        /// Unlike its neighbours this is a plain auto-property; its Targets list decides how many
        /// static and measurement tuples both Translate methods process.
        /// </summary>
        public ModbusConverterConfiguration ModbusConverterConfiguration { get; set; }

        /// <summary>
        /// Derived from SectorsAmount rather than stored: 1 when there is more than one sector,
        /// otherwise 0.
        /// </summary>
        public override int HardwareType { get { return SectorsAmount > 1 ? 1 : 0; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Newtonsoft.Json builds the object through this constructor because of the attribute,
        /// then fills the properties from the JSON.
        /// </summary>
        [JsonConstructor]
        private ASD2_MLG()
            : base()
        {

        }

        /// <summary>
        /// The body adds nothing to the base constructor; the arrays both Translate methods index
        /// are created in Initialize, so call it before translating.
        /// </summary>
        public ASD2_MLG(string _header, int _ID, ConfigurationObject _parent)
            : base(_header, _ID, _parent)
        {
            
        }

        #endregion

        #region Public

        public override void Initialize()
        {
            base.Initialize();

            DeviceBindingType = BINDING_TYPE.LOGIC_POINTS_ONLY;

            // Clearing first keeps a repeated Initialize from appending a second set of ports; the
            // order below is the list order handed to MultiprocessorPortsTranslatorStrategy in
            // both directions.
            CommPorts.Clear();

            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 1 - Światłowód"});
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 2 - Światłowód"});
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 3 - RS485"});
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 4 - RS485"});
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 5 - RS485"});
            CommPorts.Add(new ComboCommPort { Name = "Port Komunikacyjny 6 - "});
            CommPorts.Add(new USBCommPort { Name = "Port Komunikacyjny 7 - USB", DevicePhysicalAddress = 0x06 });

            // The 64-wire loops in both Translate methods reach only Sections[0] and Sections[1],
            // through i / 32.
            Sections = new[]
            {
                new Section(this, "Sekcja 1"),
                new Section(this, "Sekcja 2"),
            };

            ABits = Enumerable.Range(0, A_B_BITS_COUNT).Select(_ => new PrimitiveTypeBindingHelper<bool>(false)).ToArray();
            BBits = Enumerable.Range(0, A_B_BITS_COUNT).Select(_ => new PrimitiveTypeBindingHelper<bool>(false)).ToArray();

            ModbusConverterConfiguration = new ModbusConverterConfiguration();
            // Three slots, one each for pages 4, 5 and 6: byte 14 holds the function and byte 15
            // the remote address.
            CommunicationFunctions = Enumerable.Range(0, 3).Select(_ => new PrimitiveTypeBindingHelper<CommunicationFunction>()).ToArray();
            RemoteAddresses = Enumerable.Range(0, 3).Select(_ => new PrimitiveTypeBindingHelper<byte>()).ToArray(); ;
        }

        #endregion

        /// <summary>
        /// Fills the model from pages read from the device. raw must reach at least page 73 plus
        /// the two label pages from NumConfigurationHalfPages. Targets are not rebuilt, so only
        /// tuples already in ModbusConverterConfiguration.Targets receive values.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            LogicPointDefinitions.Clear();

            // Bytes 13 to 15 of page 1 become an uppercase hex string without separators, e.g.
            // 0x12, 0xAB, 0x03 give "12AB03".
            SerialNumber = BitConverter.ToString(new byte[] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);
            IECVoltageDividerIndex = raw[4][12];

            MultiprocessorPortsTranslatorStrategy.TranslateIn(raw, CommPorts);

            CommunicationFunctions[0].Prop = ((CommunicationFunction)BitUtils.TakeBits(raw[4][14], CommPortsStartBit, 8));
            CommunicationFunctions[1].Prop = ((CommunicationFunction)BitUtils.TakeBits(raw[5][14], CommPortsStartBit, 8));
            CommunicationFunctions[2].Prop = ((CommunicationFunction)BitUtils.TakeBits(raw[6][14], CommPortsStartBit, 8));

            RemoteAddresses[0].Prop = raw[4][15];
            RemoteAddresses[1].Prop = raw[5][15];
            RemoteAddresses[2].Prop = raw[6][15];

            // A nonzero byte means one sector and zero means two; Translate() writes 0 only when
            // SectorsAmount is 2, and 1 for any other value.
            SectorsAmount = raw[2][1] > 0 ? 1 : 2;
            Connector = raw[2][2] > 0 ? true : false;
            RessistorSwitchTime = raw[2][3];
            // Stored in tenths: a byte of 25 reads as 2.5. The same scale applies to bytes 11 to
            // 13 below.
            MeasurementTime = (double)raw[2][4] / 10d;
            ConverterAmountSectionOne = raw[2][5];
            ConverterAmountSectionTwo = raw[2][6];
            SendCoilsGI = raw[2][7] > 0 ? true : false;
            SendCoilsLP = raw[2][8] > 0 ? true : false;
            AsymmetryUP = raw[2][9];
            AsymmetryAL = raw[2][10];
            AcceptableAsymmetry = (double)raw[2][11] / 10d;
            LocalizatorThreshold = (double)raw[2][12] / 10d;
            AsymmetryLevelForDifferent = (double)raw[2][13] / 10d;
            
            // Bit i of byte 14 goes to ABits[i] and bit i of byte 15 to BBits[i].
            for (int i = 0; i < A_B_BITS_COUNT; ++i)
            {
                ABits[i].Prop = BitUtils.IsBitSet(raw[2][14], i);
                BBits[i].Prop = BitUtils.IsBitSet(raw[2][15], i);
            }

            // Three bytes per wire are packed 15 to a page from page 32. Offset 3i picks page 32 +
            // 3i / 15 and byte 3i % 15 + 1. Wire 4 has offset 12, so page 32 bytes 13 to 15; wire
            // 5 has offset 15, so page 33 bytes 1 to 3; wire 63 ends on page 44. Because 15 is a
            // multiple of 3, no wire straddles two pages.
            for (int i = 0; i < 64; ++i)
            {
                var byte1Index = 32 + (i * 3) / 15;
                var byte2Index = ((i * 3) % 15) + 1;

                // Wires 0 to 31 belong to the first section and 32 to 63 to the second, e.g. i =
                // 40 is wire 8 of Sections[1].
                var wire = Sections[i / 32].Wires[i % 32];
                wire.WarningThreshold = raw[byte1Index][byte2Index];
                wire.AlarmThreshold = raw[byte1Index][byte2Index + 1];
                wire.DelayTime = raw[byte1Index][byte2Index + 2];
            }

            // Sixteen voltage threshold and delay bytes, eight per section, fill page 46 bytes 1
            // to 15; the last one spills over to page 47 byte 1.
            Sections[(int)SectionIndexes.FIRST_SECTION].WarningVoltageUnderThreshold = raw[46][1];
            Sections[(int)SectionIndexes.FIRST_SECTION].AlarmVoltageUnderThreshold = raw[46][2];
            Sections[(int)SectionIndexes.FIRST_SECTION].WarningVoltageOverThreshold = raw[46][3];
            Sections[(int)SectionIndexes.FIRST_SECTION].AlarmVoltageOverThreshold = raw[46][4];
            Sections[(int)SectionIndexes.FIRST_SECTION].DelayWarningVoltageUnderThreshold = raw[46][5];
            Sections[(int)SectionIndexes.FIRST_SECTION].DelayAlarmVoltageUnderThreshold = raw[46][6];
            Sections[(int)SectionIndexes.FIRST_SECTION].DelayWarningVoltageOverThreshold = raw[46][7];
            Sections[(int)SectionIndexes.FIRST_SECTION].DelayAlarmVoltageOverThreshold = raw[46][8];
            Sections[(int)SectionIndexes.SECOND_SECTION].WarningVoltageUnderThreshold = raw[46][9];
            Sections[(int)SectionIndexes.SECOND_SECTION].AlarmVoltageUnderThreshold = raw[46][10];
            Sections[(int)SectionIndexes.SECOND_SECTION].WarningVoltageOverThreshold = raw[46][11];
            Sections[(int)SectionIndexes.SECOND_SECTION].AlarmVoltageOverThreshold = raw[46][12];
            Sections[(int)SectionIndexes.SECOND_SECTION].DelayWarningVoltageUnderThreshold = raw[46][13];
            Sections[(int)SectionIndexes.SECOND_SECTION].DelayAlarmVoltageUnderThreshold = raw[46][14];
            Sections[(int)SectionIndexes.SECOND_SECTION].DelayWarningVoltageOverThreshold = raw[46][15];
            Sections[(int)SectionIndexes.SECOND_SECTION].DelayAlarmVoltageOverThreshold = raw[47][1];

            // Coil values take two bytes each from page 56 with the same offset-to-page mapping:
            // wire 3 has offset 6, so it sits at page 56 bytes 7 and 8.
            for (int i = 0; i < 64; ++i)
            {
                var byte1Index = 56 + (i * 2) / 15;
                var byte2Index = ((i * 2) % 15) + 1;

                var wire = Sections[i / 32].Wires[i % 32];
                // The bytes are passed in reverse because BitConverter reads the first array byte
                // as the low byte on little-endian hosts. This makes the page byte at byte2Index
                // the high byte, the order Translate() writes.
                wire.CoilValue = BitConverter.ToInt16(new byte[] { raw[byte1Index][byte2Index + 1], raw[byte1Index][byte2Index] }, 0);
            }

            // These counts are only stored; the loops below run over the typed tuples already
            // present in Targets, not over these counts.
            ModbusConverterConfiguration.NumberOfStaticStates = raw[66][1];
            ModbusConverterConfiguration.NumberOfMeasurements = raw[70][1];

            ModbusConversionTuple[] statics = ModbusConverterConfiguration.Targets.Where(x => x.Type == ModbusConversionType.Static).ToArray();
            ModbusConversionTuple[] measurements = ModbusConverterConfiguration.Targets.Where(x => x.Type == ModbusConversionType.Measurement).ToArray();

            // Each tuple takes four bytes starting at offset 2, after the count byte: address at
            // +0, big-endian register at +1 and +2, bit multiplier at +3. An offset maps to page
            // 66 + off / 15, byte off % 15 + 1. Static tuple 3 has base 14, so its address is page
            // 66 byte 15, its register page 67 bytes 1 and 2, and its multiplier page 67 byte 3.
            for (int i = 0; i < statics.Length; i++)
            {
                int baseIndex = 2 + 4 * i;

                statics[i].Address = raw[66 + (baseIndex + 0) / 15][1 + ((baseIndex + 0) % 15)];
                statics[i].BitMult = raw[66 + (baseIndex + 3) / 15][1 + ((baseIndex + 3) % 15)];
                statics[i].Register = Translator.ToUInt16(raw[66 + (baseIndex + 1) / 15], 1 + ((baseIndex + 1) % 15), Endianness.BigEndian);
            }

            // Measurement tuples use the same four-byte layout starting at page 70.
            for (int i = 0; i < measurements.Length; i++)
            {
                int baseIndex = 2 + 4 * i;

                measurements[i].Address = raw[70 + (baseIndex + 0) / 15][1 + ((baseIndex + 0) % 15)];
                measurements[i].Register = Translator.ToUInt16(raw[70 + (baseIndex + 1) / 15], 1 + ((baseIndex + 1) % 15), Endianness.BigEndian); ;
                measurements[i].BitMult = raw[70 + (baseIndex + 3) / 15][1 + ((baseIndex + 3) % 15)];
            }

            // Bit i of the 16-bit word at page 73 byte 14 flags measurement i as a float.
            UInt16 isFloatTable = Translator.ToUInt16(raw[73], 14);

            for (int i = 0; i < measurements.Length; i++)
            {
                measurements[i].IsFloat = BitUtils.IsBitSet(isFloatTable, i);
            }

            // The header is decoded from the two pages after the configuration pages; the 16 and
            // CHARSET_INDEX must stay equal to those passed to TranslateCopy in Translate().
            Header = StandardLabelTranslator.Translate(raw[NumConfigurationHalfPages], raw[NumConfigurationHalfPages + 1], 16, RemoteControlMLGBase.CHARSET_INDEX);
        }

        /// <summary>
        /// Builds outgoing pages from a deep copy of Basis, so Basis itself stays unchanged and any
        /// byte this method does not set keeps its Basis value.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> basis = Basis.DeepClone();

            SerialNumber.GetSerialBytesFromHex(basis[1], 13, 3);
            // Bytes 3 to 6 and 7 to 10 are zeroed before each password is copied in, so a password
            // shorter than four bytes leaves zeros after it rather than Basis bytes.
            Array.Clear(basis[1], 3, 4);
            Encoding.UTF8.GetBytes(LevelOnePassword, 0, LevelOnePassword.Length, basis[1], 3);
            Array.Clear(basis[1], 7, 4);
            Encoding.UTF8.GetBytes(LevelTwoPassword, 0, LevelTwoPassword.Length, basis[1], 7);

            MultiprocessorPortsTranslatorStrategy.TranslateOut(basis, CommPorts);

            // The function value is shifted up to CommPortsStartBit before CopyBits places it into
            // byte 14 with a count of 3 from that bit.
            basis[4][14].CopyBits((byte)((byte)CommunicationFunctions[0].Prop << CommPortsStartBit), CommPortsStartBit, 3);
            basis[5][14].CopyBits((byte)((byte)CommunicationFunctions[1].Prop << CommPortsStartBit), CommPortsStartBit, 3);
            basis[6][14].CopyBits((byte)((byte)CommunicationFunctions[2].Prop << CommPortsStartBit), CommPortsStartBit, 3);

            basis[4][12] = IECVoltageDividerIndex;

            basis[4][15] = RemoteAddresses[0].Prop;
            basis[5][15] = RemoteAddresses[1].Prop;
            basis[6][15] = RemoteAddresses[2].Prop;

            basis[2][1] = (byte)(SectorsAmount == 2 ? 0 : 1);
            basis[2][2] = Connector ? (byte)1 : (byte)0;
            basis[2][3] = (byte)RessistorSwitchTime;
            // Multiplying by ten reverses the read scale, and the cast drops any remaining
            // fraction, e.g. 2.5 becomes 25. Only values whose tenths lie within 0 to 255 fit the
            // byte.
            basis[2][4] = (byte)(MeasurementTime * 10d);
            basis[2][5] = (byte)ConverterAmountSectionOne;
            basis[2][6] = (byte)ConverterAmountSectionTwo;
            basis[2][7] = SendCoilsGI ? (byte)1 : (byte)0;
            basis[2][8] = SendCoilsLP ? (byte)1 : (byte)0;
            basis[2][9] = (byte)AsymmetryUP;
            basis[2][10] = (byte)AsymmetryAL;
            basis[2][11] = (byte)(AcceptableAsymmetry * 10d);
            basis[2][12] = (byte)(LocalizatorThreshold * 10d);
            basis[2][13] = (byte)(AsymmetryLevelForDifferent * 10d);

            for (int i = 0; i < A_B_BITS_COUNT; ++i)
            {
                // Sets or clears bit i of bytes 14 and 15 from the flags, so all eight bits of
                // each byte come from the model.
                basis[2][14].ToggleBit(i, ABits[i].Prop);
                basis[2][15].ToggleBit(i, BBits[i].Prop);
            }

            // Same three-bytes-per-wire layout as the read; each int is cast to one byte, so only
            // 0 to 255 round-trips.
            for (int i = 0; i < 64; ++i)
            {
                var byte1Index = 32 + (i * 3) / 15;
                var byte2Index = ((i * 3) % 15) + 1;

                var wire = Sections[i / 32].Wires[i % 32];
                basis[byte1Index][byte2Index] = (byte)wire.WarningThreshold;
                basis[byte1Index][byte2Index + 1] = (byte)wire.AlarmThreshold;
                basis[byte1Index][byte2Index + 2] = (byte)wire.DelayTime;
            }

            basis[46][1] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].WarningVoltageUnderThreshold;
            basis[46][2] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].AlarmVoltageUnderThreshold;
            basis[46][3] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].WarningVoltageOverThreshold;
            basis[46][4] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].AlarmVoltageOverThreshold;
            basis[46][5] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].DelayWarningVoltageUnderThreshold;
            basis[46][6] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].DelayAlarmVoltageUnderThreshold;
            basis[46][7] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].DelayWarningVoltageOverThreshold;
            basis[46][8] = (byte)Sections[(int)SectionIndexes.FIRST_SECTION].DelayAlarmVoltageOverThreshold;
            basis[46][9] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].WarningVoltageUnderThreshold;
            basis[46][10] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].AlarmVoltageUnderThreshold;
            basis[46][11] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].WarningVoltageOverThreshold;
            basis[46][12] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].AlarmVoltageOverThreshold;
            basis[46][13] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].DelayWarningVoltageUnderThreshold;
            basis[46][14] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].DelayAlarmVoltageUnderThreshold;
            basis[46][15] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].DelayWarningVoltageOverThreshold;
            basis[47][1] = (byte)Sections[(int)SectionIndexes.SECOND_SECTION].DelayAlarmVoltageOverThreshold;

            for (int i = 0; i < 64; ++i)
            {
                var byte1Index = 56 + (i * 2) / 15;
                var byte2Index = ((i * 2) % 15) + 1;

                var wire = Sections[i / 32].Wires[i % 32];
                // High byte first and low byte second, the order the read reassembles through
                // BitConverter.
                basis[byte1Index][byte2Index] = Convert.ToByte((wire.CoilValue >> 8) & 0xFF);
                basis[byte1Index][byte2Index + 1] = Convert.ToByte(wire.CoilValue & 0xFF);
            }

            // The byte after each count is written as zero; tuple data start after it, at offset
            // 2.
            basis[66][1] = ModbusConverterConfiguration.NumberOfStaticStates;
            basis[66][2] = 0x00;
            basis[70][1] = ModbusConverterConfiguration.NumberOfMeasurements;
            basis[70][2] = 0x00;

            ModbusConversionTuple[] statics = ModbusConverterConfiguration.Targets.Where(x => x.Type == ModbusConversionType.Static).ToArray();
            ModbusConversionTuple[] measurements = ModbusConverterConfiguration.Targets.Where(x => x.Type == ModbusConversionType.Measurement).ToArray();

            for (int i = 0; i < statics.Length; i++)
            {
                int baseIndex = 2 + 4 * i;

                basis[66 + ((baseIndex + 0) / 15)][1 + ((baseIndex + 0) % 15)] = statics[i].Address;                
                basis[66 + ((baseIndex + 3) / 15)][1 + ((baseIndex + 3) % 15)] = statics[i].BitMult;
                Translator.InsertUInt16(statics[i].Register, basis[66 + ((baseIndex + 1) / 15)], 1 + ((baseIndex + 1) % 15), Endianness.BigEndian);
            }

            for (int i = 0; i < measurements.Length; i++)
            {
                int baseIndex = 2 + 4 * i;

                basis[70 + ((baseIndex + 0) / 15)][1 + ((baseIndex + 0) % 15)] = measurements[i].Address;
                basis[70 + ((baseIndex + 3) / 15)][1 + ((baseIndex + 3) % 15)] = measurements[i].BitMult;
                Translator.InsertUInt16(measurements[i].Register, basis[70 + ((baseIndex + 1) / 15)], 1 + ((baseIndex + 1) % 15), Endianness.BigEndian);
            }
                        
            // The existing word is read back from the Basis copy and only the bits of present
            // measurements are changed, so higher bits keep their Basis values when the word is
            // stored again.
            UInt16 isFloatTable = Translator.ToUInt16(basis[73], 14);

            for (int i = 0; i < measurements.Length; i++)
            {
                BitUtils.ToggleBit(ref isFloatTable, i, (bool)measurements[i].IsFloat);
            }

            Translator.InsertUInt16(isFloatTable, basis[73], 14);

            // Writes the header into the same two label pages that Translate(raw) decodes.
            StandardLabelTranslator.TranslateCopy(Header, 16, RemoteControlMLGBase.CHARSET_INDEX, new[] { basis[NumConfigurationHalfPages], basis[NumConfigurationHalfPages + 1] });

            return basis;
        }
    }
}
