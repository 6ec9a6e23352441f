/*
 * Maps the ports of a single-processor device to and from a list of raw byte blocks. Serial-style
 * settings sit in blocks 2 and 3, and the combo port's Ethernet settings fill blocks 4 and 5. The
 * ports list is indexed by Port_Index, and the PORT_COMBO entry must be a ComboCommPort or the
 * cast throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core.ConnectionPorts.Standard;

namespace IxvoNix.Core.ConnectionPorts.Strategies
{
    public class SingleprocessorPortsTranslatorStrategy
    {
        public static void TranslateIn(List<byte[]> raw, IList<CommPort> ports)
        {
            // Each serial port takes 4 consecutive bytes from block 2 plus one flag byte from
            // block 3, forming its 5-byte layout.
            ports[(int)Port_Index.PORT0].Translate(new byte[]{raw[2][1], raw[2][2], raw[2][3],raw[2][4],raw[3][4]});
            ports[(int)Port_Index.PORT1].Translate(new byte[] { raw[2][5], raw[2][6], raw[2][7], raw[2][8], raw[3][5] });
            ports[(int)Port_Index.PORT_USB].Translate(new byte[] { raw[2][13]});

            // Puts block 5 before block 4, so with a 22-byte block 5 the MAC at block 4 offsets
            // 1–6 lands at 23–28, where EthernetCommPort reads it.
            byte[] ethRaw = raw[5].Concat(raw[4]).ToArray();
            ComboCommPort comboPort = ((ComboCommPort)ports[(int)Port_Index.PORT_COMBO]);
            comboPort.SerialPort.Translate(new byte[] { raw[2][9], raw[2][10], raw[2][11], raw[2][12], raw[3][6] });
            comboPort.EthernetPort.Translate(ethRaw);
            // Hands the combo the serial protocol byte, the serial address byte and the Ethernet
            // flags byte, whose bit 1 selects the mode.
            comboPort.Translate(new byte[] { raw[2][9], raw[2][12], raw[5][13] });
        }

        /// <summary>
        /// The list must already hold blocks 2 and 3, long enough for index 13 and index 6
        /// respectively. Blocks 4 and 5 are replaced, so any earlier contents of them are
        /// discarded.
        /// </summary>
        public static void TranslateOut(List<byte[]> result, IList<CommPort> ports)
        {
            byte[] temp = ports[(int)Port_Index.PORT0].Translate();
            result[2][1] = temp[0];
            result[2][2] = temp[1];
            result[2][3] = temp[2];
            result[2][4] = temp[3];
            result[3][4] = temp[4];

            temp = ports[(int)Port_Index.PORT1].Translate();
            result[2][5] = temp[0];
            result[2][6] = temp[1];
            result[2][7] = temp[2];
            result[2][8] = temp[3];
            result[3][5] = temp[4];

            temp = ports[(int)Port_Index.PORT_USB].Translate();
            result[2][13] = temp[0];

            temp = ((ComboCommPort)ports[(int)Port_Index.PORT_COMBO]).Translate();
            // Bytes 22–26 of the combo output are its serial half, with the combo's protocol and
            // address patched in.
            result[2][9] = temp[22];
            result[2][10] = temp[23];
            result[2][11] = temp[24];
            result[2][12] = temp[25];
            result[3][6] = temp[26];

            result[4] = new byte[22];
            // Block 4 receives only the MAC from bytes 16–21, at offsets 1–6, mirroring what
            // TranslateIn expects.
            Array.Copy(temp, 16, result[4], 1, 6);
            result[5] = new byte[22];
            Array.Copy(temp, 0, result[5], 0, 16);
            // Bit 1 of byte 13 holds the combo mode and bit 0 holds DHCP, the two flags
            // TranslateIn reads back from block 5.
            result[5][13].ToggleBit(1, temp[13].IsBitSet(1));
            result[5][13].ToggleBit(0, temp[13].IsBitSet(0));
        }
    }
}
