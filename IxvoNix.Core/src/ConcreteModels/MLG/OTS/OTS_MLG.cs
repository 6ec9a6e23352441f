/*
 * Converts this device model's settings to and from a list of byte pages, in both directions.
 * Initialize must run first: it builds the three ports, SMS center, tracks and users that both
 * Translate overloads index by position. Page 0 holds port and SMS center settings, pages 1–3 user
 * phone numbers, page 4 SMS delays and signal flags, and pages 5–6 input and output track
 * settings. Text labels sit on pages from NumConfigurationHalfPages onward: two for the device
 * header, then users, input tracks and output tracks. Both overloads share these offsets, so a
 * layout change must be made in each.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.Enums;
using IxvoNix.Core.ConcreteModels.MLG.OTS.Configs;
using IxvoNix.Core.ConcreteModels.MLG.OTS.Tracks;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.DataIO.IOStrategies;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxvoNix.Core.ConcreteModels.MLG.OTS
{
    public class OTS_MLG : MLGBase
    {
        #region CONSTANTS
        /// <summary>
        /// Notification flags give user j bit j of a byte, so eight users fill one byte exactly.
        /// </summary>
        private const int NUMBER_OF_USERS = 8;
        private const int NUMBER_OF_INPUT_TRACKS = 6;
        private const int NUMBER_OF_OUTPUT_TRACKS = 2;
        #endregion

        #region ENUMS
        public enum OTS_SYNCHRONIZATION_TARGET
        {
            [Description("Synchronizacja wyłączona")]
            NONE = 0,

            [Description("Synchronizacja do GPS")]
            GPS = 1,

            [Description("Synchronizacja do GSM")]
            GSM = 2,
        }

        public enum OTS_VERSION
        {
            [Description("OTS 1")]
            OTS_1 = 1,

            [Description("OTS 2")]
            OTS_2 = 2,

            [Description("OTS 3")]
            OTS_3 = 3
        }
        #endregion

        #region PRIVATE FIELDS
        private List<UserConfig> users;
        private CenterConfig smsCenter;
        private OTS_VERSION otsType;
        /// <summary>
        /// A bitrate's position in this list is its 3-bit code on the wire, so 9600 is 0 and 115200
        /// is 4.
        /// </summary>
        private readonly List<int> _otsSupportedBitrates = new List<int> { 9600, 19200, 38400, 57600, 115200 };
        private readonly System.Enum[] _otsSupportedProtocols = { OtsProtocolType.TalmerenSlave, OtsProtocolType.NMEA, OtsProtocolType.TalmerenMaster };
        #endregion

        #region PUBLIC PROPERTIES
        public List<UserConfig> Users
        {
            get { return users; }
            set { SetProperty(ref users, value); }
        }

        public CenterConfig SMSCenter
        {
            get { return smsCenter; }
            set { SetProperty(ref smsCenter, value); }
        }

        public OTS_VERSION OTSType
        {
            get { return otsType; }
            set { SetProperty(ref otsType, value); }
        }

        public InputTrack[] InputTracks { get; private set; }
        public OutputTrack[] OutputTracks { get; private set; }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Used only by JSON deserialization, which skips Initialize, so ports, tracks and users
        /// come from the serialized data.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private OTS_MLG() { }

        public OTS_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
        #endregion

        #region METHODS
        public override void Initialize()
        {
            base.Initialize();
            TreeFetcherStrategy = new ModulessLogicalTreeFetcherStrategy();
            ServiceStrategy = null;
            DeviceBindingType = BINDING_TYPE.BOTH;

            // Translate reads these ports as CommPorts[0], [1] and [2] and casts them to serial,
            // serial and USB, so this order must be kept.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort
            {
                Name = "Port Komunikacyjny 1 - RS485",
                BitrateCollection = _otsSupportedBitrates,
                AllowedProtocolValues = new EnumWrapper(typeof(OtsProtocolType), _otsSupportedProtocols)
            });
            CommPorts.Add(new SerialCommPort
            {
                Name = "Port Komunikacyjny 2 - Światłowód",
                BitrateCollection = _otsSupportedBitrates,
                AllowedProtocolValues = new EnumWrapper(typeof(OtsProtocolType), _otsSupportedProtocols)
            });
            CommPorts.Add(new USBCommPort
            {
                Name = "Port Komunikacyjny 3 - USB",
                AllowedProtocolValues = new EnumWrapper(typeof(OtsProtocolType), _otsSupportedProtocols)
            });

            // These operators feed the SMS center list, which Translate searches by Id to resolve
            // the operator byte.
            IEnumerable<Operator> operators = IxvoNixDatabaseConnection.Read<Operator>("OTS_OPERATORS");

            SMSCenter = new CenterConfig(
                "Centrum SMS",
                operators);
            // Track numbers start at 1, while Translate addresses tracks by 0-based index.
            InputTracks = Enumerable.Range(1, NUMBER_OF_INPUT_TRACKS).Select(i => new InputTrack(this, $"Tor wejściowy {i}", (byte)i)).ToArray();
            OutputTracks = Enumerable.Range(1, NUMBER_OF_OUTPUT_TRACKS).Select(i => new OutputTrack(this, $"Tor wyjściowy {i}", (byte)i)).ToArray();

            // Users are built after the tracks because each notification binding takes a track's
            // ShortName; a user's binding i lines up with track i.
            NotifcationBinding[] inputNotifcations = InputTracks.Select(x => new NotifcationBinding(x.ShortName)).ToArray();
            NotifcationBinding[] outputNotifcations = OutputTracks.Select(x => new NotifcationBinding(x.ShortName)).ToArray();
            Users = Enumerable.Range(1, NUMBER_OF_USERS).Select(i => new UserConfig($"Użytkownik {i}", inputNotifcations, outputNotifcations)).ToList();
        }

        public override void Translate(List<byte[]> rawData)
        {
            base.Translate(rawData);
            int data;

            SerialCommPort serialComm1 = CommPorts[0] as SerialCommPort;
            serialComm1.DevicePhysicalAddress = rawData[0][1];
            // The low three bits index the bitrate list, e.g. 0b010 gives 38400; codes 5–7 have no
            // entry, so ElementAtOrDefault returns 0.
            data = rawData[0][4] & 0b00000111;
            serialComm1.Bitrate = serialComm1.BitrateCollection.ElementAtOrDefault(data);
            serialComm1.Parity = (PARITY)((rawData[0][4] & 0b00011000) >> 3);
            serialComm1.StopBits = ((rawData[0][4] & 0b00100000) > 0) ? STOP_BITS.TWO : STOP_BITS.ONE;
            serialComm1.AllowedProtocolValues.Value = (OtsProtocolType)((rawData[0][4] & 0b11000000) >> 6);

            SerialCommPort serialComm2 = CommPorts[1] as SerialCommPort;
            serialComm2.DevicePhysicalAddress = rawData[0][2];
            data = rawData[0][5] & 0b00000111;
            serialComm2.Bitrate = serialComm2.BitrateCollection.ElementAtOrDefault(data);
            serialComm2.Parity = (PARITY)((rawData[0][5] & 0b00011000) >> 3);
            serialComm2.StopBits = ((rawData[0][5] & 0b00100000) > 0) ? STOP_BITS.TWO : STOP_BITS.ONE;
            serialComm2.AllowedProtocolValues.Value = (OtsProtocolType)((rawData[0][5] & 0b11000000) >> 6);

            USBCommPort USBComm = CommPorts[2] as USBCommPort;
            USBComm.DevicePhysicalAddress = rawData[0][3];
            // The USB protocol takes the whole byte here, while the write side keeps only its two
            // low bits.
            USBComm.AllowedProtocolValues.Value = (OtsProtocolType)rawData[0][6];

            // The PIN and the RequiresPin flag share bytes 7–8; bit 15 of the 16-bit value is
            // masked off before it is stored as the PIN.
            SMSCenter.PINNumber = (ushort)(Translator.ToUInt16(rawData[0], 7) & 0x7FFF);
            SMSCenter.RequiresPin = (rawData[0][8] & 0b10000000) > 0;
            SMSCenter.TelephoneNumber = (uint)Translator.ToUInt32(rawData[0], 9);
            SMSCenter.PrefixNumber = Translator.ToUInt16(rawData[0], 13);
            SMSCenter.Interval = rawData[0][15];
            SMSCenter.SynchronizationTarget = (OTS_SYNCHRONIZATION_TARGET)rawData[0][16];
            // If no operator has this Id, the result is null; the write side then sends 0.
            SMSCenter.TeleOperator = SMSCenter.AvailableOperators.FirstOrDefault(@operator => @operator.Id == rawData[0][17]);

            ForEach.Indexed(Users, (userConfig, i) =>
            {
                // Three users share a page in 6-byte slots. User 4 uses page 2, phone at offset 7
                // and prefix at 11. Delays are packed two bytes per user on page 4, so user 4's is
                // at offset 9.
                userConfig.TelephoneNumber = Translator.ToUInt32(rawData[1 + (i / 3)], 1 + ((i % 3) * 6));
                userConfig.PrefixNumber = Translator.ToUInt16(rawData[1 + (i / 3)], 5 + ((i % 3) * 6));
                userConfig.SMSDelayTime = Translator.ToUInt16(rawData[4], 1 + (i * 2));
                userConfig.DoNotifyConstSignal = BitUtils.IsBitSet(rawData[4][17], i);
                userConfig.DoNotifyTempSignal = BitUtils.IsBitSet(rawData[4][18], i);
                userConfig.UserName = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 2 + i], 16, 1);
            });

            OTSType = (OTS_VERSION)rawData[0][18];

            ForEach.Indexed(InputTracks, (track, i) =>
            {
                track.Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 12 + i], 16, 1);
                // Each input track has a 6-byte slot, three per page. Track 4 is on page 6: the
                // config byte at offset 7, user flags at 8, delays at 9 and 11. Either bit 4 or
                // bit 5 set gives LOW.
                track.ExcitementType = ((rawData[5 + (i / 3)][1 + (i % 3) * 6] & 0b00110000) > 0) ? EXCITEMENT_TYPE.LOW : EXCITEMENT_TYPE.HIGH;
                track.VoltageType = ((rawData[5 + (i / 3)][1 + (i % 3) * 6] & 0b00001100) > 0) ? INPUT_VOLTAGE.AC : INPUT_VOLTAGE.DC;
                track.ExcitementDelay = Translator.ToUInt16(rawData[5 + (i / 3)], 3 + (i % 3) * 6);
                track.VanishDelay = Translator.ToUInt16(rawData[5 + (i / 3)], 5 + (i % 3) * 6);

                for (int j = 0; j < Users.Count; j++)
                {
                    Users[j].InputsNotificationList[i].DoNotify = BitUtils.IsBitSet(rawData[5 + (i / 3)][2 + (i % 3) * 6], j);
                }

                for (int j = 0; j < track.Duplications.Count; j++)
                {
                    // Duplication flags take the config byte's bits from bit 0 upward, beside the
                    // excitement and voltage bits.
                    track.Duplications[j].Prop = BitUtils.IsBitSet(rawData[5 + (i / 3)][1 + (i % 3) * 6], j);
                }
            });

            ForEach.Indexed(OutputTracks, (track, i) =>
            {
                track.Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages + 18 + i], 16, 1);
                // The two output tracks use bytes 19 and 20: page 5 for the negation and
                // normally-closed bits, page 6 for one notify bit per user.
                track.IsNegated = BitUtils.IsBitSet(rawData[5][19 + i], 0);
                track.IsNormallyClosed = BitUtils.IsBitSet(rawData[5][19 + i], 1);

                for (int j = 0; j < Users.Count; j++)
                {
                    Users[j].OutputsNotificationList[i].DoNotify = BitUtils.IsBitSet(rawData[6][19 + i], j);
                }
            });

            // The device header is read from two label pages together.
            Header = StandardLabelTranslator.Translate(rawData[NumConfigurationHalfPages], rawData[NumConfigurationHalfPages + 1], 16, 1);
        }

        public override List<byte[]> Translate()
        {
            // Starting from a deep copy of Basis keeps every byte not written below at its basis
            // value, and leaves Basis itself unchanged.
            List<byte[]> result = Cloner.DeepClone(Basis);

            TALMERENUtils.GetSerialBytesFromHex(SerialNumber, result[6], 1, 3);

            SerialCommPort serialComm1 = CommPorts[0] as SerialCommPort;
            result[0][1] = serialComm1.DevicePhysicalAddress;
            // The byte is zeroed first because the fields are ORed in; otherwise the basis bits
            // would mix with the new ones.
            result[0][4] = 0;
            // IndexOf turns the bitrate back into its list position, the inverse of the read
            // side's ElementAtOrDefault.
            result[0][4] |= (byte)(serialComm1.BitrateCollection.IndexOf(serialComm1.Bitrate) & 0b00000111);
            result[0][4] |= (byte)(((int)serialComm1.Parity & 0b000000011) << 3);
            BitUtils.ToggleBit(ref result[0][4], 5, serialComm1.StopBits == STOP_BITS.TWO);
            result[0][4] |= (byte)(((int)serialComm1.AllowedProtocolValues.Value & 0b00000011) << 6);

            SerialCommPort serialComm2 = CommPorts[1] as SerialCommPort;
            result[0][2] = serialComm2.DevicePhysicalAddress;
            result[0][5] = 0;
            result[0][5] |= (byte)(serialComm2.BitrateCollection.IndexOf(serialComm2.Bitrate) & 0b00000111);
            result[0][5] |= (byte)(((int)serialComm2.Parity & 0b000000011) << 3);
            BitUtils.ToggleBit(ref result[0][5], 5, serialComm2.StopBits == STOP_BITS.TWO);
            result[0][5] |= (byte)(((int)serialComm2.AllowedProtocolValues.Value & 0b00000011) << 6);

            USBCommPort USBComm = CommPorts[2] as USBCommPort;
            result[0][3] = USBComm.DevicePhysicalAddress;
            result[0][6] = (byte)((int)USBComm.AllowedProtocolValues.Value & 0b00000011);

            Translator.InsertUInt16(SMSCenter.PINNumber, result[0], 7);
            Translator.InsertUInt32(SMSCenter.TelephoneNumber, result[0], 9);
            Translator.InsertUInt16((ushort)SMSCenter.PrefixNumber, result[0], 13);
            // This OR must follow InsertUInt16 at offset 7, which rewrites byte 8 and would
            // otherwise clear the flag.
            result[0][8] |= (byte)(Convert.ToByte(SMSCenter.RequiresPin) << 7);
            result[0][15] = SMSCenter.Interval;
            result[0][16] = (byte)SMSCenter.SynchronizationTarget;
            result[0][17] = (byte)(SMSCenter.TeleOperator?.Id ?? 0);

            result[0][18] = (byte)OTSType;

            // Offsets mirror the read side exactly. ToggleBit sets or clears bit i, so the basis
            // bits for other users in the flag bytes are kept.
            ForEach.Indexed(Users, (userConfig, i) =>
            {
                Translator.InsertUInt32(userConfig.TelephoneNumber, result[1 + (i / 3)], 1 + ((i % 3) * 6));
                Translator.InsertUInt16((ushort)userConfig.PrefixNumber, result[1 + (i / 3)], 5 + ((i % 3) * 6));
                Translator.InsertUInt16(userConfig.SMSDelayTime, result[4], 1 + (i * 2));
                BitUtils.ToggleBit(ref result[4][17], i, userConfig.DoNotifyConstSignal);
                BitUtils.ToggleBit(ref result[4][18], i, userConfig.DoNotifyTempSignal);
                WriteTextToDataArray(userConfig.UserName, result[NumConfigurationHalfPages + 2 + i]);
            });

            ForEach.Indexed(InputTracks, (track, i) =>
            {
                WriteTextToDataArray(track.Header, result[NumConfigurationHalfPages + 12 + i]);
                // Zeroed before the excitement and voltage bits are ORed in; the duplication loop
                // below then toggles its bits on the same byte, so it must run last.
                result[5 + (i / 3)][1 + ((i % 3) * 6)] = 0;
                result[5 + (i / 3)][1 + ((i % 3) * 6)] |= (byte)((int)track.ExcitementType << 4);
                result[5 + (i / 3)][1 + ((i % 3) * 6)] |= (byte)((int)track.VoltageType << 2);
                Translator.InsertUInt16(track.ExcitementDelay, result[5 + (i / 3)], 3 + ((i % 3) * 6));
                Translator.InsertUInt16(track.VanishDelay, result[5 + (i / 3)], 5 + ((i % 3) * 6));

                for (int j = 0; j < Users.Count; j++)
                {
                    BitUtils.ToggleBit(ref result[5 + (i / 3)][2 + ((i % 3) * 6)], j, Users[j].InputsNotificationList[i].DoNotify);
                }

                for (int j = 0; j < track.Duplications.Count; j++)
                {
                    BitUtils.ToggleBit(ref result[5 + (i / 3)][1 + ((i % 3) * 6)], j, track.Duplications[j].Prop);
                }
            });

            ForEach.Indexed(OutputTracks, (track, i) =>
            {
                // Only bits 0 and 1 of the config byte are toggled, so any other basis bits in
                // byte 19 + i stay as they were.
                WriteTextToDataArray(track.Header, result[NumConfigurationHalfPages + 18 + i]);
                BitUtils.ToggleBit(ref result[5][19 + i], 0, track.IsNegated);
                BitUtils.ToggleBit(ref result[5][19 + i], 1, track.IsNormallyClosed);

                for (int j = 0; j < Users.Count; j++)
                {
                    BitUtils.ToggleBit(ref result[6][19 + i], j, Users[j].OutputsNotificationList[i].DoNotify);
                }
            });

            // The header is split across the same two label pages the read side joins, and their
            // text bytes are padded with spaces.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, new[] { result[NumConfigurationHalfPages], result[NumConfigurationHalfPages + 1] });
            ChangeZerosToSpacesInTextBlock(result[NumConfigurationHalfPages]);
            ChangeZerosToSpacesInTextBlock(result[NumConfigurationHalfPages + 1]);
            return result;
        }

        /// <summary>
        /// Writes a label: it clears the first 22 bytes and drops control characters. The UTF-8
        /// bytes go in from index 1, leaving byte 0 zero. E.g. "Pump" fills bytes 1–4 and its
        /// padding leaves spaces in bytes 5–16. The target must hold at least 22 bytes.
        /// </summary>
        private void WriteTextToDataArray(string text, byte[] targetArray)
        {
            System.Array.Clear(targetArray, 0, 22);
            char[] textTable = text.Where(c => !char.IsControl(c)).ToArray();
            byte[] textBytes = Encoding.UTF8.GetBytes(textTable);
            // Bytes past the array's end are cut off, so a long or multi-byte label can spill past
            // byte 16 into the rest of the block.
            System.Array.Copy(textBytes, 0, targetArray, 1, Math.Min(textBytes.Length, targetArray.Length - 1));
            ChangeZerosToSpacesInTextBlock(targetArray);
        }

        /// <summary>
        /// Pads a label's text area, bytes 1–16, by turning every zero byte into a space (32). Byte
        /// 0 is not touched. The block must be at least 17 bytes long.
        /// </summary>
        private void ChangeZerosToSpacesInTextBlock(byte[] block)
        {
            for (int i = 1; i <= 16; i++)
            {
                if (block[i] == 0)
                {
                    block[i] = 32;
                }
            }
        }
        #endregion
    }
}
