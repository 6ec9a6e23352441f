/*
 * Holds an SC16_MLG configuration and converts it between properties and a list of raw packets.
 * Initialize creates four communication ports in a fixed order, three virtual module amounts, two
 * power tracks and two clone flags. Both Translate methods index these by position, so Initialize
 * must run first and the port order must not change. Decoding reads the serial number from packet
 * 1, port settings from packets 2 and 3, Ethernet settings from packets 5 and 4, and the label
 * from the two packets starting at NumConfigurationHalfPages. Encoding writes the same fields over
 * the packets obtained from Basis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Common.Library.Attributes;
using Newtonsoft.Json;
using IxvoNix.Core.ConnectionPorts.Enums;
using IxvoNix.Core.ConnectionPorts.Specialized.SC16;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.DataIO.IOStrategies;

namespace IxvoNix.Core.ConcreteModels.MLG.SC16
{
    public class SC16_MLG : MLGBase, IHasTracks
    {
        private List<Track> powerTracks;
        /// <summary>
        /// Three entries, read from and written to packet 3, bytes 1 to 3.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<byte>> virtualModuleAmounts;
        /// <summary>
        /// This is decoded from the same byte as the clone flags and is true when any bit of packet
        /// 3, byte 13, is set. For example, clone bit 1 alone (value 2) makes it true. Translate()
        /// never writes it.
        /// </summary>
        private bool isSlave;
        private byte cloneAddress;
        /// <summary>
        /// Two entries: bit 0 and bit 1 of packet 3, byte 13.
        /// </summary>
        private List<PrimitiveTypeBindingHelper<bool>> isCloneEnabled;
        private ALARMFUNC alarmFunc;

        [Parameterizable]
        public List<Track> PowerTracks
        {
            get => powerTracks;
            set => SetProperty(ref powerTracks, value);
        }

        public List<PrimitiveTypeBindingHelper<byte>> VirtualModuleAmounts
        {
            get => virtualModuleAmounts;
            set => SetProperty(ref virtualModuleAmounts, value);
        }

        public bool IsSlave
        {
            get => isSlave;
            set => SetProperty(ref isSlave, value);
        }

        [Parameter(0, 255)]
        public byte CloneAddress
        {
            get => cloneAddress;
            set => SetProperty(ref cloneAddress, value);
        }

        [Parameterizable]
        public List<PrimitiveTypeBindingHelper<bool>> IsCloneEnabled
        {
            get => isCloneEnabled;
            set => SetProperty(ref isCloneEnabled, value);
        }

        /// <summary>
        /// The editor range excludes F6, although decoding can still produce F6 from bit 5.
        /// </summary>
        [Parameter(ALARMFUNC.F1, ALARMFUNC.F5)]
        public ALARMFUNC AlarmFunc
        {
            get => alarmFunc;
            set => SetProperty(ref alarmFunc, value);
        }
        
        private SC16_MLG() { }

        public SC16_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }

        public override void Initialize()
        {

            base.Initialize();

            DeviceBindingType = BINDING_TYPE.DUPLICATIONS_ONLY;

            TreeFetcherStrategy = new SingleprocessorLogicalTreeFetcherStrategy();

            IsSingleProcessor = true;

            VirtualModuleAmounts = new List<PrimitiveTypeBindingHelper<byte>>
            {
                new PrimitiveTypeBindingHelper<byte>(),
                new PrimitiveTypeBindingHelper<byte>(),
                new PrimitiveTypeBindingHelper<byte>()
            };

            // The order of the ports below is fixed: index 0 is serial port 1, 1 is serial port 2,
            // 2 is the combo port (cast to ComboCommPort in both Translate methods), and 3 is the
            // USB port.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort
            {
                Name = "Port Komunikacyjny 1 - Światłowód",
                IsUnderSingleProcessorParent = true
            });
            CommPorts.Add(new SerialCommPort
            {
                Name = "Port Komunikacyjny 2 - RS485",
                IsUnderSingleProcessorParent = true
            });
            var port3 = new ComboCommPort
            {
                Name = "Port Komunikacyjny 3 - ",
                IsUnderSingleProcessorParent = true,
                EthernetPort = new AdvancedEthernetCommPort {IsUnderSingleProcessorParent = true}
            };
            CommPorts.Add(port3);
            CommPorts.Add(new USBCommPort
            {
                Name = "Port Komunikacyjny 4 - USB",
                DevicePhysicalAddress = 6,
                IsUnderSingleProcessorParent = true
            });

                    // Each track gets its own parent ConfigurationObject at address 6. The tracks
                    // carry addresses 2 and 3.
                    PowerTracks = new List<Track>
                    {
                        new Track(new ConfigurationObject("Z2", -666){Address = 6, Name = "Zasilacz (Virt)"}, "Zasilanie 2", 2),
                        new Track(new ConfigurationObject("Z2", -666){Address = 6, Name = "Zasilacz (Virt)"}, "Zasilanie 1", 3)
                    };

            IsCloneEnabled = new List<PrimitiveTypeBindingHelper<bool>>
            {
                new PrimitiveTypeBindingHelper<bool>(false),
                new PrimitiveTypeBindingHelper<bool>(false)
            };
        }

        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            SerialNumber = BitConverter.ToString(new[] {raw[1][13], raw[1][14], raw[1][15]}).Replace("-", string.Empty);
            CloneAddress = raw[3][14];

            IsCloneEnabled[0].Prop = BitUtils.IsBitSet(raw[3][13], 0);
            IsCloneEnabled[1].Prop = BitUtils.IsBitSet(raw[3][13], 1);

            VirtualModuleAmounts[0].Prop = raw[3][1];
            VirtualModuleAmounts[1].Prop = raw[3][2];
            VirtualModuleAmounts[2].Prop = raw[3][3];

            // The lowest set bit among bits 0 to 5 of packet 3, byte 15, selects the function. For
            // example, 0x18 gives bit 3, which is F4. Bits 6 and 7 are ignored. If none of bits 0
            // to 5 is set, AlarmFunc keeps its previous value.
            for (int i = 0; i < 6; i++)
            {
                if (raw[3][15].IsBitSet(i))
                {
                    AlarmFunc = (ALARMFUNC) i;
                    break;
                }
            }

            LogicPointDefinitions.Clear();

            SerialNumber = BitConverter.ToString(new[] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);
            // Each serial port takes five bytes: four consecutive bytes of packet 2 plus one byte
            // of packet 3. Port 1 uses packet 2 bytes 1 to 4 and packet 3 byte 4; port 2 uses
            // packet 2 bytes 5 to 8 and packet 3 byte 5.
            CommPorts[0].Translate(new[] {raw[2][1], raw[2][2], raw[2][3], raw[2][4], raw[3][4]});

            CommPorts[1].Translate(new[] {raw[2][5], raw[2][6], raw[2][7], raw[2][8], raw[3][5]});

            CommPorts[3].Translate(new[] {raw[2][13]});

            // Packet 5 comes first in this buffer, followed by packet 4.
            var b1b2 = raw[5].Concat(raw[4]).ToArray();
            var combo = (ComboCommPort)CommPorts[2];
            combo.SerialPort.Translate(new[] { raw[2][9], raw[2][10], raw[2][11], raw[2][12], raw[3][6] });
            combo.EthernetPort.Translate(b1b2);
            // The combo port itself receives its protocol byte, its address byte and packet 5,
            // byte 13, which encoding uses for the Ethernet-mode bit.
            combo.Translate(new[] { raw[2][9], raw[2][12], raw[5][13] });

            IsSlave = raw[3][13] > 0;

			// The label spans two packets, starting at index NumConfigurationHalfPages.
			Header = StandardLabelTranslator.Translate(raw[NumConfigurationHalfPages], raw[NumConfigurationHalfPages + 1], 16, 1);

		}

        public override List<byte[]> Translate()
        {

            var rawPackets = Cloner.DeepClone(Basis);

            SerialNumber.GetSerialBytesFromHex(rawPackets[1], 13, 3);
            rawPackets[3][1] = VirtualModuleAmounts[0].Prop;
            rawPackets[3][2] = VirtualModuleAmounts[1].Prop;
            rawPackets[3][3] = VirtualModuleAmounts[2].Prop;
            // The byte is cleared first, so only the two clone bits are written. This also drops
            // any other bits that Basis held there.
            rawPackets[3][13] = 0;
            BitUtils.ToggleBit(ref rawPackets[3][13], 0, IsCloneEnabled[0].Prop);
            BitUtils.ToggleBit(ref rawPackets[3][13], 1, IsCloneEnabled[1].Prop);
            rawPackets[3][14] = CloneAddress;
            // After clearing, exactly one bit is set, at the AlarmFunc position. For example, F4
            // gives 0x08.
            rawPackets[3][15] = 0;
            BitUtils.ToggleBit(ref rawPackets[3][15], (int) AlarmFunc, true);

            var commPort1StandardPacket = CommPorts[0].Translate();
            rawPackets[2][1] = commPort1StandardPacket[0];
            rawPackets[2][2] = commPort1StandardPacket[1];
            rawPackets[2][3] = commPort1StandardPacket[2];
            rawPackets[2][4] = commPort1StandardPacket[3];
            rawPackets[3][4] = commPort1StandardPacket[4];

            var commPort2StandardPacket = CommPorts[1].Translate();
            rawPackets[2][5] = commPort2StandardPacket[0];
            rawPackets[2][6] = commPort2StandardPacket[1];
            rawPackets[2][7] = commPort2StandardPacket[2];
            rawPackets[2][8] = commPort2StandardPacket[3];
            rawPackets[3][5] = commPort2StandardPacket[4];

            var commPort4StandardPacket = CommPorts[3].Translate();
            rawPackets[2][13] = commPort4StandardPacket[0];
            
            var combo = (ComboCommPort)CommPorts[2];
            var commPort3StandardPacket = combo.EthernetPort.Translate();
            // A fresh 22-byte array replaces packet 4. Only bytes 1 to 11 are filled, from
            // Ethernet bytes 16 to 26, and the rest stay zero.
            rawPackets[4] = new byte[22];
            Array.Copy(commPort3StandardPacket, 16, rawPackets[4], 1, 11);

            // A fresh 22-byte array replaces packet 5. Bytes 0 to 15 come from the Ethernet
            // packet.
            rawPackets[5] = new byte[22];
            Array.Copy(commPort3StandardPacket, 0, rawPackets[5], 0, 16);
            var check = combo.ComboMode == COMBO_PORT_MODE.ETHERNET;
            // In packet 5, byte 13, bit 1 marks Ethernet combo mode, and bit 0 is copied from bit
            // 0 of the Ethernet packet's own byte 13.
            rawPackets[5][13].ToggleBit(1, check);
            rawPackets[5][13].ToggleBit(0, commPort3StandardPacket[13].IsBitSet(0));

            // The serial side is written first, so that the next two lines can overwrite bytes 9
            // and 12 with the combo port's own protocol and address.
            commPort3StandardPacket = combo.SerialPort.Translate();
            rawPackets[2][9] = commPort3StandardPacket[0];
            rawPackets[2][10] = commPort3StandardPacket[1];
            rawPackets[2][11] = commPort3StandardPacket[2];
            rawPackets[2][12] = commPort3StandardPacket[3];
            rawPackets[3][6] = commPort3StandardPacket[4];

            rawPackets[2][12] = combo.DevicePhysicalAddress;
            rawPackets[2][9] = (byte)combo.ProtocolType;

            // In Ethernet mode, bytes 10 and 11 of packet 2 are forced, bits 0 and 1 of packet 3,
            // byte 6, are set and bits 2 to 5 are cleared. Bits 6 and 7 keep the serial port's
            // values.
            if (check)
            {
                rawPackets[2][10] = 6;
                rawPackets[2][11] = 0xc1;

                rawPackets[3][6].SetBit(0);
                rawPackets[3][6].SetBit(1);
                rawPackets[3][6].ClearBit(2);
                rawPackets[3][6].ClearBit(3);
                rawPackets[3][6].ClearBit(4);
                rawPackets[3][6].ClearBit(5);
            }

            // A password is copied only when its UTF-8 form is exactly 4 bytes long. "abcd" fills
            // packet 1, bytes 3 to 6, but "ąbc" also qualifies, since "ą" takes two bytes. Any
            // other length leaves the bytes from Basis in place.
            byte[] passwordFirstLevel = System.Text.Encoding.UTF8.GetBytes(LevelOnePassword);
            if (passwordFirstLevel.Length == 4) Array.Copy(passwordFirstLevel, 0, rawPackets[1], 3, 4);

            byte[] passwordSecondLevel = System.Text.Encoding.UTF8.GetBytes(LevelTwoPassword);
            if (passwordSecondLevel.Length == 4) Array.Copy(passwordSecondLevel, 0, rawPackets[1], 7, 4);

            // The label is written across the two packets it was read from.
            StandardLabelTranslator.TranslateCopy(Header, 16, 1, rawPackets[NumConfigurationHalfPages],
                rawPackets[NumConfigurationHalfPages + 1]);

            return rawPackets;
            
        }

        public List<TrackBase> GetTracks()
        {
            // Returns a new list, so changing that list does not alter PowerTracks.
            return PowerTracks.Cast<TrackBase>().ToList();
        }

        public int GetAddress()
        {
            // Always 7, whatever the configuration holds.
            return 7;
        }
    }
}
