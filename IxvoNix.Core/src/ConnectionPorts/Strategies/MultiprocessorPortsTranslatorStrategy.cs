/*
 * Maps up to seven communication ports to and from fixed byte positions in a list of raw
 * configuration rows, using rows 3 to 7. TranslateIn takes bytes out of the rows and hands them to
 * each port's Translate. TranslateOut takes each port's Translate output and writes it back to the
 * same positions, so the two methods mirror each other and any change to the layout must be made
 * in both. Slots past the end of the port list, or holding null, are skipped. Slot 5 is handled
 * only when it holds a ComboCommPort, and slot 6 only when translateUsb is set.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using IxvoNix.Core.ConnectionPorts.Standard;

namespace IxvoNix.Core.ConnectionPorts.Strategies
{
	public class MultiprocessorPortsTranslatorStrategy
	{
		public static void TranslateIn(List<byte[]> raw, IList<CommPort> ports, bool translateUsb = false)
		{
			// Each serial-style port gets five bytes: four consecutive bytes plus one byte from
			// position 9 or 10. Its communication delay flag is one bit of byte 11 in the same
			// row. For example, slot 0 reads raw[4][1..4] and raw[4][9] with bit 0, and slot 1
			// reads raw[4][5..8] and raw[4][10] with bit 1.
			if (ports.Count > 0 && ports[0] != null)
			{
				ports[0].Translate(new byte[] { raw[4][1], raw[4][2], raw[4][3], raw[4][4], raw[4][9] });
				ports[0].UseCommunicationDelay = raw[4][11].IsBitSet(0);
			}

			if (ports.Count > 1 && ports[1] != null)
			{
				ports[1].Translate(new byte[] { raw[4][5], raw[4][6], raw[4][7], raw[4][8], raw[4][10] });
				ports[1].UseCommunicationDelay = raw[4][11].IsBitSet(1);
			}

			if (ports.Count > 2 && ports[2] != null)
			{
				ports[2].Translate(new byte[] { raw[5][1], raw[5][2], raw[5][3], raw[5][4], raw[5][9] });
				ports[2].UseCommunicationDelay = raw[5][11].IsBitSet(0);
			}

			if (ports.Count > 3 && ports[3] != null)
			{
				ports[3].Translate(new byte[] { raw[6][1], raw[6][2], raw[6][3], raw[6][4], raw[6][9] });
				ports[3].UseCommunicationDelay = raw[6][11].IsBitSet(0);
			}

			if (ports.Count > 4 && ports[4] != null)
			{
				ports[4].Translate(new byte[] { raw[6][5], raw[6][6], raw[6][7], raw[6][8], raw[6][10] });
				ports[4].UseCommunicationDelay = raw[6][11].IsBitSet(1);
			}

			// The combo port is fed three ways: its serial side from row 5, its Ethernet side from
			// row 7 followed by row 3, and the combo itself from raw[5][5], raw[5][8] and
			// raw[7][13].
			if (ports.Count > 5 && ports[5] is ComboCommPort port)
			{
				port.SerialPort.Translate(new byte[] { raw[5][5], raw[5][6], raw[5][7], raw[5][8], raw[5][10] });
				port.EthernetPort.Translate((raw[7]).Concat(raw[3]).ToArray());
				port.Translate(new byte[] { raw[5][5], raw[5][8], raw[7][13] });
				ports[5].UseCommunicationDelay = raw[5][11].IsBitSet(1);
			}

			if (ports.Count > 6 && ports[6] != null && translateUsb)
			{
				ports[6].Translate(new byte[] { raw[4][13] });
			}
		}

		public static void TranslateOut(List<byte[]> result, IList<CommPort> ports, bool translateUsb = false)
		{
			if (ports.Count > 0 && ports[0] != null)
			{
				var port1 = ports[0].Translate();
				result[4][1] = port1[0];
				result[4][2] = port1[1];
				result[4][3] = port1[2];
				result[4][4] = port1[3];
				result[4][9] = port1[4];
				result[4][11].ToggleBit(0, ports[0].UseCommunicationDelay);
			}

			if (ports.Count > 1 && ports[1] != null)
			{
				var port2 = ports[1].Translate();
				result[4][5] = port2[0];
				result[4][6] = port2[1];
				result[4][7] = port2[2];
				result[4][8] = port2[3];
				result[4][10] = port2[4];
				result[4][11].ToggleBit(1, ports[1].UseCommunicationDelay);
			}

			if (ports.Count > 2 && ports[2] != null)
			{
				var port3 = ports[2].Translate();
				result[5][1] = port3[0];
				result[5][2] = port3[1];
				result[5][3] = port3[2];
				result[5][4] = port3[3];
				result[5][9] = port3[4];
				result[5][11].ToggleBit(0, ports[2].UseCommunicationDelay);
			}

			if (ports.Count > 3 && ports[3] != null)
			{
				var port4 = ports[3].Translate();
				result[6][1] = port4[0];
				result[6][2] = port4[1];
				result[6][3] = port4[2];
				result[6][4] = port4[3];
				result[6][9] = port4[4];
				result[6][11].ToggleBit(0, ports[3].UseCommunicationDelay);
			}

			if (ports.Count > 4 && ports[4] != null)
			{
				var port5 = ports[4].Translate();
				result[6][5] = port5[0];
				result[6][6] = port5[1];
				result[6][7] = port5[2];
				result[6][8] = port5[3];
				result[6][10] = port5[4];
				result[6][11].ToggleBit(1, ports[4].UseCommunicationDelay);
			}

			if (ports.Count > 5 && ports[5] is ComboCommPort port)
			{
				// The combo output is laid out as bytes 0 to 15 for row 7, bytes 16 to 21 for row
				// 3 starting at index 1, and bytes 22 to 26 for the serial bytes in row 5.
				var combo = port.Translate();
				result[5][5] = combo[22];
				result[5][6] = combo[23];
				result[5][7] = combo[24];
				result[5][8] = combo[25];
				result[5][10] = combo[26];

				// Rows 3 and 7 are replaced with new 22-byte arrays, so whatever they held before
				// is dropped and only the copied bytes and bits are set.
				result[3] = new byte[22];
				System.Array.Copy(combo, 16, result[3], 1, 6);
				
				result[7] = new byte[22];
				System.Array.Copy(combo, 0, result[7], 0, 16);
				result[7][13].ToggleBit(1, combo[13].IsBitSet(1));
				result[7][13].ToggleBit(0, combo[13].IsBitSet(0));
				result[5][11].ToggleBit(1, ports[5].UseCommunicationDelay);
			}

			if (ports.Count > 6 && ports[6] != null && translateUsb)
			{
				var usb = ports[6].Translate();
				result[4][13] = usb[0];
			}
		}
	}
}
