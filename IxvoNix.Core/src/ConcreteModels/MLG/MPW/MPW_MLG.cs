/*
 * Holds this device's configuration and maps it to and from a list of raw byte frames. Initialize
 * loads the input logic points and builds the fixed ports, four voltage groups and 24 option
 * flags. Both Translate methods index into these, so Initialize must run first. Translate() fills
 * a copy of the Basis frames. Translate(raw) reads the serial number, ports, flags, options,
 * groups and logic points back from the same positions. Frame 49 is shared: config bytes sit at 2,
 * 3 and 13 to 15, and byte 1 holds the last value of the second voltage group.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConnectionPorts.Standard;
using IxvoNix.Core.ConnectionPorts.Strategies;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxvoNix.Core.ConcreteModels.MLG.MPW
{
    public class MPW_MLG : MLGBase
    {
        /// <summary>
        /// Input-type logic points read in Initialize; they seed LogicPointDefinitions, which both
        /// Translate methods walk.
        /// </summary>
        private LogicPointDefinition[] _points;
        SECTIONS_CONFIG sectionsConfig;
        public SECTIONS_CONFIG SectionsConfig { get => sectionsConfig; set => SetProperty(ref sectionsConfig, value); }
        VOLTAGE_CONFIG voltageConfig;
        public VOLTAGE_CONFIG VoltageConfig { get => voltageConfig; set => SetProperty(ref voltageConfig, value); }
        private bool noLowDCVoltage;
        public bool NoLowDCVoltage { get => noLowDCVoltage; set => SetProperty(ref noLowDCVoltage, value); }
        List<VoltagesConfigurationGroup> groups;
        public List<VoltagesConfigurationGroup> Groups { get => groups; set => SetProperty(ref groups, value); }
        List<PrimitiveTypeBindingHelper<bool>> options;
        public List<PrimitiveTypeBindingHelper<bool>> Options { get => options; set => SetProperty(ref options, value); }
        
        [JsonConstructor]
        private MPW_MLG() { }

        public MPW_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            DeviceBindingType = MLGBase.BINDING_TYPE.LOGIC_POINTS_ONLY;
            // Only INPUT points are kept; rows of any other type are dropped here.
            _points = IxvoNixDatabaseConnection.Read<LogicPointDefinition>("MPW_MLG_LOGIC_POINTS").Where(x => x.Type == LOGIC_POINT_TYPE.INPUT).ToArray();
            LogicPointDefinitions = new global::Common.Library.SafeObservableCollection<LogicPointDefinition>(_points);
            // Cleared first so a repeated Initialize leaves exactly these seven ports, in the
            // order passed to the ports translator.
            CommPorts.Clear();
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 1 - Światłowód" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 2 - Światłowód" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 3 - RS485" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 4 - RS485" });
            CommPorts.Add(new SerialCommPort { Name = "Port Komunikacyjny 5 - RS485" });
            CommPorts.Add(new ComboCommPort { Name = "Port Komunikacyjny 6 - " });
            CommPorts.Add(new USBCommPort { Name = "Port Komunikacyjny 7 - USB", DevicePhysicalAddress = 6 });
            // The list index fixes the frame position in Translate: groups 0 and 1 share frame 48,
            // groups 2 and 3 share frame 50.
            Groups = new List<VoltagesConfigurationGroup>
            {
                new VoltagesConfigurationGroup("PW 230V AC GW"),
                new VoltagesConfigurationGroup("PW 48/24V DC"),
                new VoltagesConfigurationGroup("PW 220/110V DC S1"),
                new VoltagesConfigurationGroup("PW 220/110V DC S2")
            };
            // One flag per bit of raw[49][13..15]; both Translate methods read Options[0] to
            // Options[23], so all 24 must exist.
            Options = new List<PrimitiveTypeBindingHelper<bool>>();
            for (int i = 0; i < 24; i++)
                Options.Add(new PrimitiveTypeBindingHelper<bool>());
        }

        public override List<byte[]> Translate()
        {
            // Works on a deep copy so the Basis template stays unchanged between calls.
            var raw = Cloner.DeepClone(Basis);
            TALMERENUtils.GetSerialBytesFromHex(SerialNumber, raw[1], 13, 3);
            Encoding.ASCII.GetBytes(LevelOnePassword).CopyTo(raw[1], 3);
            Encoding.ASCII.GetBytes(LevelTwoPassword).CopyTo(raw[1], 7);
            MultiprocessorPortsTranslatorStrategy.TranslateOut(raw, CommPorts);
            BitUtils.ToggleBit(ref raw[49][2], 0, SectionsConfig == SECTIONS_CONFIG.SECTION_ONE_AND_TWO);
            BitUtils.ToggleBit(ref raw[49][2], 1, NoLowDCVoltage);
            raw[49][3] = (byte)VoltageConfig;
            // The three option bytes are zeroed before their bits are set from Options.
            raw[49][13] = 0x00;
            raw[49][14] = 0x00;
            raw[49][15] = 0x00;
            // Option i goes to byte 13 + i / 8 at bit i % 8; for example, Options[10] is bit 2 of
            // raw[49][14].
            for (int i = 0; i < 8; i++)
                BitUtils.ToggleBit(ref raw[49][13], i % 8, Options[i].Prop);
            for (int i = 8; i < 16; i++)
                BitUtils.ToggleBit(ref raw[49][14], i % 8, Options[i].Prop);
            for (int i = 16; i < 24; i++)
                BitUtils.ToggleBit(ref raw[49][15], i % 8, Options[i].Prop);
            // Each group takes eight bytes. An even group uses bytes 1 to 8 of its frame. An odd
            // group fills bytes 9 to 15 and puts its eighth value at byte 1 of the next frame. For
            // i = 3: frame 50, off 9, bytes 9..15 of raw[50], and UndervoltageALTime at
            // raw[51][1].
            for (int i = 0; i < Groups.Count; i++)
            {
                var frame = 48 + (i / 2) * 2;
                var off = 1 + 8 * (i % 2);
                raw[frame][off + 0] = Groups[i].OvervoltageALThreshold;
                raw[frame][off + 1] = Groups[i].OvervoltageUPThreshold;
                raw[frame][off + 2] = Groups[i].UndervoltageUPThreshold;
                raw[frame][off + 3] = Groups[i].UndervoltageALThreshold;
                raw[frame][off + 4] = Groups[i].OvervoltageALTime;
                raw[frame][off + 5] = Groups[i].OvervoltageUPTime;
                raw[frame][off + 6] = Groups[i].UndervoltageUPTime;
                if (i % 2 == 0)
                    raw[frame][off + 7] = Groups[i].UndervoltageALTime;
                else raw[frame + 1][1] = Groups[i].UndervoltageALTime;
            }
            // Each point uses two cells. Its address goes to row Page * 2 + ByteOrder / 15, byte
            // ByteOrder % 15 + 1. A one-bit mask of its 1-based Bitpos goes eight rows further.
            // For Page 3, ByteOrder 17, Bitpos 3: the address is at raw[7][3] and the mask 0x04 at
            // raw[15][3].
            foreach (var def in LogicPointDefinitions)
            {
                var frame = def.Page * 2;
                raw[frame + (def.ByteOrder / 15)][def.ByteOrder % 15 + 1] = def.Address;
                raw[frame + 8 + (def.ByteOrder / 15)][def.ByteOrder % 15 + 1] = (byte)(1 << (def.Bitpos - 1));
            }
            return raw;
        }

        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            // The three bytes become an uppercase hex string without separators; for example,
            // 0x12, 0x3A, 0x05 gives "123A05".
            SerialNumber = BitConverter.ToString(new byte[] { raw[1][13], raw[1][14], raw[1][15] }).Replace("-", string.Empty);
            MultiprocessorPortsTranslatorStrategy.TranslateIn(raw, CommPorts);
            // A clear bit 0 maps to SECTION_ONE, so only these two section settings can result.
            SectionsConfig = BitUtils.IsBitSet(raw[49][2], 0) ? SECTIONS_CONFIG.SECTION_ONE_AND_TWO : SECTIONS_CONFIG.SECTION_ONE;
            NoLowDCVoltage = BitUtils.IsBitSet(raw[49][2], 1);
            // The byte is cast without a range check; a value with no named member stays a plain
            // number.
            VoltageConfig = (VOLTAGE_CONFIG)raw[49][3];
            for (int i = 0; i < 8; i++)
                Options[i].Prop = BitUtils.IsBitSet(raw[49][13], i % 8);
            for (int i = 8; i < 16; i++)
                Options[i].Prop = BitUtils.IsBitSet(raw[49][14], i % 8);
            for (int i = 16; i < 24; i++)
                Options[i].Prop = BitUtils.IsBitSet(raw[49][15], i % 8);
            for (int i = 0; i < Groups.Count; i++)
            {
                var frame = 48 + (i / 2) * 2;
                var off = 1 + 8 * (i % 2);
                Groups[i].OvervoltageALThreshold = raw[frame][off + 0];
                Groups[i].OvervoltageUPThreshold = raw[frame][off + 1];
                Groups[i].UndervoltageUPThreshold = raw[frame][off + 2];
                Groups[i].UndervoltageALThreshold = raw[frame][off + 3];                
                Groups[i].OvervoltageALTime = raw[frame][off + 4];
                Groups[i].OvervoltageUPTime = raw[frame][off + 5];
                Groups[i].UndervoltageUPTime = raw[frame][off + 6];
                if (i % 2 == 0)
                    Groups[i].UndervoltageALTime = raw[frame][off + 7];
                else Groups[i].UndervoltageALTime = raw[frame + 1][1];
            }
            foreach (var def in LogicPointDefinitions)
            {
                var frame = def.Page * 2;
                var address = raw[frame + (def.ByteOrder / 15)][(def.ByteOrder % 15) + 1];
                var bitpos = raw[frame + 8 + (def.ByteOrder / 15)][(def.ByteOrder % 15) + 1];
                def.Address = address;
                // The +1 restores the 1-based numbering used when Translate() builds the mask as 1
                // << (Bitpos - 1).
                def.Bitpos = (byte)(BitUtils.GetFirstSetBitPos(bitpos) + 1);
            }
        }


    }
}
