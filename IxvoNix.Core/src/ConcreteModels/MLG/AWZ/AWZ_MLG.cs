/*
 * Holds a set of configuration values as properties and converts them to and from a list of raw
 * byte buffers. Initialize must run first: it builds the six-entry criteria, blockade, tap-check
 * and SnValues lists and replaces CommPorts with four USB ports, which both Translate methods
 * index directly. Translate(raw) decodes bytes from buffers 0, 1, 2, 4 and the last buffer into
 * the properties. Translate() deep-clones Basis and writes the same positions back, so every byte
 * or bit this class does not map keeps its Basis value. Both directions share the baudRates table
 * and its 1-based bitrate numbering.
 */
using Common.Library;
using IxvoNix.Core.ConnectionPorts;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.IOStrategies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using System.IO.Compression;
using Newtonsoft.Json;

namespace IxvoNix.Core.ConcreteModels.MLG.AWZ
{
    /// <summary>
    /// Derives from MLGBase; the bindable properties below are the decoded form of the buffer bytes
    /// handled by the two Translate overloads.
    /// </summary>
    public class AWZ_MLG : MLGBase
    {
        #region Fields
        List<PrimitiveTypeBindingHelper<byte>> virtualModuleAmounts;

        /// <summary>
        /// Lookup table for bitrates, also handed to all four ports as BitrateCollection. Buffers
        /// store a 1-based position in it: 1 is 9600, 3 is 38400 and 5 is 115200, so reordering or
        /// extending the list changes what stored bytes mean.
        /// </summary>
        readonly List<int> baudRates = new List<int>() { 9600, 19200, 38400, 57600, 115200 };

        ALARMFUNC alarmFunc;

        byte logicVersion;

        DisplayColor mainDisplayColor;

        DisplayColor warningColorMin;

        DisplayColor warningColorMax;

        DisplayColor limitColorMin;

        DisplayColor limitColorMax;

        byte displayBrightness;

        byte displayBrightnessStandby;

        byte standbyTime;

        ColorMethod displayMethod;

        /// <summary>
        /// Stored in the high nibble of byte 14 of buffer 0, sharing that byte with outputCodeType
        /// in the low nibble.
        /// </summary>
        CODETYPE inputCodetype;

        CODETYPE outputCodeType;

        /// <summary>
        /// Port one's code type takes a whole byte (byte 19 of buffer 1), while ports two and three
        /// use bytes 1 and 2 of buffer 2.
        /// </summary>
        CODETYPE portOneCodeType;

        CODETYPE portTwoCodeType;

        CODETYPE portThreeCodeType;

        SOURCE inputSource;

        byte maxWarning;

        byte minWarning;

        byte minLimit;

        byte maxLimit;

        /// <summary>
        /// Six entries after Initialize, but only entries 0 to 2 are mapped, to bits 0 to 2 of byte
        /// 8 in buffer 1.
        /// </summary>
        List<PrimitiveTypeBindingHelper<bool>> snValues;

        /// <summary>
        /// Entries 0 and 1 map to bits 6 and 7 of byte 9 in buffer 1, and entries 2 and 3 map to
        /// bits 0 and 1 of byte 10.
        /// </summary>
        List<PrimitiveTypeBindingHelper<bool>> tapCheck;

        /// <summary>
        /// Each entry is a whole byte, taken from bytes 1 to 6 of buffer 0 in list order.
        /// </summary>
        List<PrimitiveTypeBindingHelper<byte>> criteria;

        /// <summary>
        /// Entry i maps to bit i of byte 9 in buffer 1, so the six entries fill bits 0 to 5 and
        /// leave bits 6 and 7 to TapCheck.
        /// </summary>
        List<PrimitiveTypeBindingHelper<bool>> criteriaBlockades;

        /// <summary>
        /// Stored inverted in bit 0 of byte 13 of buffer 0: a clear bit means true.
        /// </summary>
        bool rememberNumber;

        bool relayImpulse;

        byte signalTime;

        /// <summary>
        /// Bit 2 of byte 10 in buffer 1, the same byte as TapCheck entries 2 and 3.
        /// </summary>
        bool noSignal;

        #endregion

        #region Porperties
        public List<PrimitiveTypeBindingHelper<byte>> VirtualModuleAmounts
        {
            get { return this.virtualModuleAmounts; }
            set
            {
                this.SetProperty(ref this.virtualModuleAmounts, value);
            }
        }
        public ALARMFUNC AlarmFunc
        {
            get { return this.alarmFunc; }
            set
            {
                this.SetProperty(ref this.alarmFunc, value);
            }
        }
        public byte LogicVersion
        {
            get { return this.logicVersion; }
            set
            {
                this.SetProperty(ref this.logicVersion, value);
            }
        }
        public DisplayColor MainDisplayColor
        {
            get { return this.mainDisplayColor; }
            set
            {
                this.SetProperty(ref this.mainDisplayColor, value);
            }
        }
        public DisplayColor WarningColorMin
        {
            get { return this.warningColorMin; }
            set
            {
                this.SetProperty(ref this.warningColorMin, value);
            }
        }
        public DisplayColor WarningColorMax
        {
            get { return this.warningColorMax; }
            set
            {
                this.SetProperty(ref this.warningColorMax, value);
            }
        }
        public DisplayColor LimitColorMin
        {
            get { return this.limitColorMin; }
            set
            {
                this.SetProperty(ref this.limitColorMin, value);
            }
        }
        public DisplayColor LimitColorMax
        {
            get { return this.limitColorMax; }
            set
            {
                this.SetProperty(ref this.limitColorMax, value);
            }
        }
        public byte DisplayBrightness
        {
            get { return this.displayBrightness; }
            set
            {
                this.SetProperty(ref this.displayBrightness, value);
            }
        }
        public byte DisplayBrightnessStandby
        {
            get { return this.displayBrightnessStandby; }
            set
            {
                this.SetProperty(ref this.displayBrightnessStandby, value);
            }
        }
        public byte StandbyTime
        {
            get { return this.standbyTime; }
            set
            {
                this.SetProperty(ref this.standbyTime, value);
            }
        }
        public ColorMethod DisplayMethod
        {
            get { return this.displayMethod; }
            set
            {
                this.SetProperty(ref this.displayMethod, value);
            }
        }
        public CODETYPE InputCodetype
        {
            get { return this.inputCodetype; }
            set
            {
                this.SetProperty(ref inputCodetype, value);
            }
        }
        public CODETYPE OutputCodeType
        {
            get { return this.outputCodeType; }
            set
            {
                this.SetProperty(ref this.outputCodeType, value);
            }
        }
        public CODETYPE PortOneCodeType
        {
            get { return this.portOneCodeType; }
            set
            {
                this.SetProperty(ref this.portOneCodeType, value);
            }
        }
        public CODETYPE PortTwoCodeType
        {
            get { return this.portTwoCodeType; }
            set
            {
                this.SetProperty(ref this.portTwoCodeType, value);
            }
        }
        public CODETYPE PortThreeCodeType
        {
            get { return this.portThreeCodeType; }
            set
            {
                this.SetProperty(ref this.portThreeCodeType, value);
            }
        }
        public SOURCE InputSource
        {
            get { return this.inputSource; }
            set
            {
                this.SetProperty(ref this.inputSource, value);
            }
        }
        public byte MaxWarning
        {
            get { return this.maxWarning; }
            set
            {
                this.SetProperty(ref this.maxWarning, value);
            }
        }
        public byte MinWarning
        {
            get { return this.minWarning; }
            set
            {
                this.SetProperty(ref this.minWarning, value);
            }
        }
        public byte MinLimit
        {
            get { return this.minLimit; }
            set
            {
                this.SetProperty(ref this.minLimit, value);
            }
        }
        public byte MaxLimit
        {
            get { return this.maxLimit; }
            set
            {
                this.SetProperty(ref this.maxLimit, value);
            }
        }
        public List<PrimitiveTypeBindingHelper<bool>> SnValues
        {
            get { return this.snValues; }
            set
            {
                this.SetProperty(ref this.snValues, value);
            }
        }
        public List<PrimitiveTypeBindingHelper<bool>> TapCheck
        {
            get { return this.tapCheck; }
            set
            {
                this.SetProperty(ref this.tapCheck, value);
            }
        }
        public List<PrimitiveTypeBindingHelper<byte>> Criteria
        {
            get { return this.criteria; }
            set
            {
                this.SetProperty(ref this.criteria, value);
            }
        }
        public List<PrimitiveTypeBindingHelper<bool>> CriteriaBlockades
        {
            get { return this.criteriaBlockades; }
            set
            {
                this.SetProperty(ref this.criteriaBlockades, value);
            }
        }
        public bool RememberNumber
        {
            get { return this.rememberNumber; }
            set
            {
                this.SetProperty(ref this.rememberNumber, value);
            }
        }
        public bool RelayImpulse
        {
            get { return this.relayImpulse; }
            set
            {
                this.SetProperty(ref this.relayImpulse, value);
            }
        }
        public byte SignalTime
        {
            get { return this.signalTime; }
            set
            {
                this.SetProperty(ref this.signalTime, value);
            }
        }
        public bool NoSignal
        {
            get { return this.noSignal; }
            set
            {
                this.SetProperty(ref this.noSignal, value);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Lets Newtonsoft.Json build an instance during deserialization without the header, ID and
        /// parent arguments.
        /// </summary>
        [JsonConstructor]
        private AWZ_MLG() : base ()
        {
        }

        public AWZ_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Must run before either Translate overload, because both index the lists and CommPorts
        /// created here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            TreeFetcherStrategy = new ModulessLogicalTreeFetcherStrategy();

            ServiceStrategy = null;

            Criteria = new List<PrimitiveTypeBindingHelper<byte>>();

            CriteriaBlockades = new List<PrimitiveTypeBindingHelper<bool>>();

            TapCheck = new List<PrimitiveTypeBindingHelper<bool>>();

            SnValues = new List<PrimitiveTypeBindingHelper<bool>>();

            // Creates six entries in each list. The read loops use the list counts, but the write
            // loop is fixed at six, so both must change together.
            for (int i = 0; i < 6; i++)
            {
                Criteria.Add(new PrimitiveTypeBindingHelper<byte>());

                CriteriaBlockades.Add(new PrimitiveTypeBindingHelper<bool>());

                TapCheck.Add(new PrimitiveTypeBindingHelper<bool>());

                SnValues.Add(new PrimitiveTypeBindingHelper<bool>());
            }

            // Clearing first makes indices 0 to 3 of CommPorts exactly these four ports, the
            // positions both Translate methods cast and read.
            CommPorts.Clear();

            CommPorts.Add(new USBCommPort()
            {
                Name = "Port Komunikacyjny 1 - Światłowód",

                BitrateCollection = baudRates,

                Configurable = true
            });

            CommPorts.Add(new USBCommPort()
            {
                Name = "Port Komunikacyjny 2 - RS485",

                BitrateCollection = baudRates,

                Configurable = true
            });

            CommPorts.Add(new USBCommPort()
            {
                Name = "Port Komunikacyjny 3 - RS485",

                BitrateCollection = baudRates,

                Configurable = true
            });

            // The fourth port is not marked configurable. Its protocol is always set to TALMEREN on
            // read, and its bitrate is never stored in the buffers.
            CommPorts.Add(new USBCommPort()
            {
                Name = "Port Komunikacyjny 4 - USB",

                BitrateCollection = baudRates
            });
        }
        /// <summary>
        /// Decodes the buffers into properties and the four ports, so Initialize must have run. raw
        /// needs at least five buffers, with the label in the last one. A stored bitrate position
        /// of 0 or above 5 makes the port decoding throw ArgumentOutOfRangeException.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            // The base decoding runs first, so any property it sets that is also assigned below
            // ends with the value from this method.
            base.Translate(raw);

            // Three bytes starting at offset 13 of buffer 4 become six hex digits without
            // separators; for example, bytes 0x0A 0x1B 0x2C give "0A1B2C".
            SerialNumber = BitConverter.ToString(raw[4], 13, 3).Replace("-", String.Empty);

            // Criteria.Count is six after Initialize, so this reads bytes 1 to 6 of buffer 0.
            for (int i = 0; i < Criteria.Count; i++)
            {
                Criteria[i].Prop = raw[0][i + 1];
            }

            for (int i = 0; i < CriteriaBlockades.Count; i++)
            {
                CriteriaBlockades[i].Prop = raw[1][9].IsBitSet(i);
            }

            MinWarning = raw[0][7];

            MaxWarning = raw[0][8];

            MinLimit = raw[0][9];

            MaxLimit = raw[0][10];

            // Example: byte 13 = 0x00 gives RememberNumber true, and 0x01 gives false.
            RememberNumber = !raw[0][13].IsBitSet(0);
            // Example: byte 14 = 0x21 gives InputCodetype 2 and OutputCodeType 1.
            InputCodetype = (CODETYPE)((raw[0][14] >> 4) & 0x0F);
            OutputCodeType = (CODETYPE)(raw[0][14] & 0x0F);

            // Colours and the display method are cast straight from the byte, so a value with no
            // named enum member is kept as a plain number.
            MainDisplayColor = (DisplayColor)raw[0][15];

            DisplayMethod = (ColorMethod)raw[0][16];

            DisplayBrightnessStandby = raw[0][17];

            StandbyTime = raw[0][18];

            // Communication ports
            (CommPorts[0] as USBCommPort).DevicePhysicalAddress = raw[1][1];

            (CommPorts[1] as USBCommPort).DevicePhysicalAddress = raw[1][2];

            (CommPorts[2] as USBCommPort).DevicePhysicalAddress = raw[1][3];

            (CommPorts[3] as USBCommPort).DevicePhysicalAddress = raw[1][4];

            (CommPorts[0] as USBCommPort).Bitrate = baudRates[raw[1][5] - 1];

            (CommPorts[1] as USBCommPort).Bitrate = baudRates[((raw[1][6] >> 4) & 0xF) - 1];

            (CommPorts[2] as USBCommPort).Bitrate = baudRates[(raw[1][6] & 0xF) - 1];

            (CommPorts[0] as USBCommPort).ProtocolType = (IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE)(BitUtils.MergeBits(raw[1][7], 4, 0) - 1);

            (CommPorts[1] as USBCommPort).ProtocolType = (IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE)(BitUtils.MergeBits(raw[1][7], 5, 1) - 1);

            (CommPorts[2] as USBCommPort).ProtocolType = (IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE)(BitUtils.MergeBits(raw[1][7], 6, 2) - 1);

            (CommPorts[3] as USBCommPort).ProtocolType = ConnectionPorts.Enums.PROTOCOL_TYPE.TALMEREN;

            SnValues[0].Prop = raw[1][8].IsBitSet(0);

            SnValues[1].Prop = raw[1][8].IsBitSet(1);

            SnValues[2].Prop = raw[1][8].IsBitSet(2);

            TapCheck[0].Prop = raw[1][9].IsBitSet(6);

            TapCheck[1].Prop = raw[1][9].IsBitSet(7);

            TapCheck[2].Prop = raw[1][10].IsBitSet(0);

            TapCheck[3].Prop = raw[1][10].IsBitSet(1);

            DisplayBrightness = raw[1][11];

            RelayImpulse = raw[1][12].IsBitSet(0);

            WarningColorMin = (DisplayColor)raw[1][14];

            WarningColorMax = (DisplayColor)raw[1][15];

            LimitColorMin = (DisplayColor)raw[1][16];

            LimitColorMax = (DisplayColor)raw[1][17];

            InputSource = (SOURCE)raw[1][18];

            PortOneCodeType = (CODETYPE)raw[1][19];

            NoSignal = raw[1][10].IsBitSet(2);

            SignalTime = raw[1][13];

            PortTwoCodeType = (CODETYPE)raw[2][1];

            PortThreeCodeType = (CODETYPE)raw[2][2];

            // The label comes from the last buffer whatever the list length; Translate() writes it
            // back to bytes 1 to 16 of that same buffer.
            Header = StandardLabelTranslator.Translate(raw[raw.Count - 1], 16, 1);
        }
        /// <summary>
        /// Encodes the current properties into a copy of Basis and returns that copy, leaving Basis
        /// itself unchanged.
        /// </summary>
        public override List<byte[]> Translate()
        {
            // Deep clone so that writes below never reach Basis; bytes and bits not assigned here,
            // such as the other bits of byte 13 in buffer 0 or byte 12 in buffer 1, keep their
            // Basis values.
            var collection = Cloner.DeepClone(Basis);

            // The fixed count of six must match the list sizes set in Initialize; a shorter list
            // throws here.
            for (int i = 0; i < 6; i++)
            {
                collection[0][i + 1] = Criteria[i].Prop;

                collection[1][9].ToggleBit(i, CriteriaBlockades[i].Prop);
            }

            collection[0][7] = minWarning;

            collection[0][8] = maxWarning;

            collection[0][9] = minLimit;

            collection[0][10] = maxLimit;

            // Inverted as on the read side, so RememberNumber true clears bit 0.
            collection[0][13].ToggleBit(0, !rememberNumber);

            // Shift binds tighter than &, so this is (value << 4) & 0xF0 and it overwrites the
            // whole byte; the next line ORs in the low nibble. Input 2 and output 1 give 0x21.
            collection[0][14] = (Convert.ToByte(Convert.ToByte(inputCodetype) << 4 & 0xF0));

            collection[0][14] |= Convert.ToByte(Convert.ToByte(outputCodeType) & 0x0F);

            collection[0][15] = Convert.ToByte(mainDisplayColor);

            collection[0][16] = Convert.ToByte(displayMethod);

            collection[0][17] = Convert.ToByte(displayBrightnessStandby);

            collection[0][18] = Convert.ToByte(standbyTime);

            collection[1][1] = (CommPorts[0] as USBCommPort).DevicePhysicalAddress;

            collection[1][2] = (CommPorts[1] as USBCommPort).DevicePhysicalAddress;

            collection[1][3] = (CommPorts[2] as USBCommPort).DevicePhysicalAddress;

            collection[1][4] = (CommPorts[3] as USBCommPort).DevicePhysicalAddress;

            // Stores the 1-based position of the port's bitrate in baudRates: 57600 is index 3 and
            // is written as 4. A bitrate missing from the list makes FindIndex return -1, so 0 is
            // written.
            collection[1][5] = Convert.ToByte(baudRates.FindIndex(x => x == (CommPorts[0] as USBCommPort).Bitrate) + 1);

            // Port 2 goes into the high nibble and port 3 into the low nibble on the next line;
            // 19200 and 115200 give 0x25.
            collection[1][6] = Convert.ToByte((baudRates.FindIndex(x => x == (CommPorts[1] as USBCommPort).Bitrate) + 1) << 4 & 0xF0);

            collection[1][6] |= Convert.ToByte((baudRates.FindIndex(x => x == (CommPorts[2] as USBCommPort).Bitrate) + 1) & 0x0F);

            // The protocol byte is rebuilt from flags, with bf[0] becoming bit 0 after the
            // reverse. Bits 0 to 2 flag TALMEREN and bits 4 to 6 flag IEC60870_5_103 for ports 1 to
            // 3. Bits 3 and 7 are kept from Basis.
            var bf = new bool[8];

            // A port whose protocol is neither TALMEREN nor IEC60870_5_103 gets both of its flag
            // bits cleared.
            bf[0] = (CommPorts[0] as USBCommPort).ProtocolType == IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE.TALMEREN;
            bf[1] = (CommPorts[1] as USBCommPort).ProtocolType == IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE.TALMEREN;
            bf[2] = (CommPorts[2] as USBCommPort).ProtocolType == IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE.TALMEREN;
            bf[3] = collection[1][7].IsBitSet(3);
            bf[4] = (CommPorts[0] as USBCommPort).ProtocolType == IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE.IEC60870_5_103;
            bf[5] = (CommPorts[1] as USBCommPort).ProtocolType == IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE.IEC60870_5_103;
            bf[6] = (CommPorts[2] as USBCommPort).ProtocolType == IxvoNix.Core.ConnectionPorts.Enums.PROTOCOL_TYPE.IEC60870_5_103;
            bf[7] = collection[1][7].IsBitSet(7);

            collection[1][7] = bf.Reverse().ToArray().MergeBitsToByte();

            // Only SnValues entries 0 to 2 and TapCheck entries 0 to 3 are written, the same
            // positions Translate(raw) reads.
            collection[1][8].ToggleBit(0, SnValues[0].Prop);

            collection[1][8].ToggleBit(1, SnValues[1].Prop);

            collection[1][8].ToggleBit(2, SnValues[2].Prop);

            collection[1][9].ToggleBit(6, TapCheck[0].Prop);

            collection[1][9].ToggleBit(7, TapCheck[1].Prop);

            collection[1][10].ToggleBit(0, TapCheck[2].Prop);

            collection[1][10].ToggleBit(1, TapCheck[3].Prop);

            collection[1][11] = displayBrightness;

            collection[1][12].ToggleBit(0, relayImpulse);

            collection[1][14] = Convert.ToByte(warningColorMin);

            collection[1][15] = Convert.ToByte(warningColorMax);

            collection[1][16] = Convert.ToByte(limitColorMin);

            collection[1][17] = Convert.ToByte(limitColorMax);

            collection[1][18] = Convert.ToByte(inputSource);

            collection[1][19] = Convert.ToByte(portOneCodeType);

            // NoSignal shares byte 10 of buffer 1 with TapCheck entries 2 and 3, so only bit 2 is
            // changed here.
            collection[1][10].ToggleBit(2, noSignal);

            collection[1][13] = signalTime;

            collection[2][1] = Convert.ToByte(portTwoCodeType);

            collection[2][2] = Convert.ToByte(portThreeCodeType);

            // Writes SerialNumber back into the three bytes at offset 13 of buffer 4 that
            // Translate(raw) read it from.
            TALMERENUtils.GetSerialBytesFromHex(SerialNumber, collection[4], 13, 3);

            // Pre-filled with 0x20, so a header shorter than 16 bytes is padded with spaces; for
            // example, "AB" leaves 14 trailing 0x20 bytes.
            var temp = Enumerable.Repeat((byte)0x20, 16).ToArray();

            // Only the first 16 characters are encoded, capped to the 16-byte field. When
            // characters take more than one UTF-8 byte, fewer characters are encoded so the
            // result fits the buffer.
            Encoding.UTF8.GetBytes(Header, 0, StringUtils.CountCharactersFittingUtf8(Header, temp.Length), temp, 0);

            // The 16 label bytes go to offsets 1 to 16 of the last buffer, matching where the
            // label is read.
            Array.Copy(temp, 0, collection[collection.Count - 1], 1, 16);

            return collection;
        }

        #endregion
    }
}
