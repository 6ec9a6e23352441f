/*
 * Models a PSN3D_MLG configuration and converts it to and from a list of raw byte packets.
 * Initialize must run before either Translate method, because it creates Communication and the 24
 * Flags that both methods index. Translate(List<byte[]>) decodes packet 0 (serial number), packet
 * 1 (delays, colours, flag bits), packet 2 (communication settings) and the last packet (label).
 * Translate() starts from Basis and writes the same fields back at the same offsets.
 */
using System.Collections.Generic;
using Common.Library;
using Common.Library.Attributes;
using IxvoNix.Core.DataIO.IOStrategies;

namespace IxvoNix.Core.ConcreteModels.MLG.PSN_3D
{
	/// <summary>
	/// Groups the link settings that PSN3D_MLG decodes from bytes 1 to 3 of packet 2; each setter
	/// goes through SetProperty, as the device fields do.
	/// </summary>
	public class CommunicationConfiguration : ObservableModel
	{
		private PSNBitrate bitrate;

		/// <summary>
		/// Held as an int, but encoding casts it to one byte, so only 0 to 255 survive a round
		/// trip.
		/// </summary>
		private int address;

		private PSNProtocol protocol;

		public PSNBitrate Bitrate
		{
			get => bitrate;
			set => SetProperty(ref bitrate, value);
		}

		public int Address
		{
			get => address;
			set => SetProperty(ref address, value);
		}

		public PSNProtocol Protocol
		{
			get => protocol;
			set => SetProperty(ref protocol, value);
		}
	}

	public class PSN3D_MLG : MLGBase
	{
		/// <summary>
		/// Stored in units ten times the raw byte: a byte of 25 decodes to 250.
		/// </summary>
		private int delayForVoltageRise;

		private int delayForVoltageDrop;

		/// <summary>
		/// Unlike the two delays, this value is the raw byte with no scaling.
		/// </summary>
		private int timeToUnlock;

		/// <summary>
		/// The colours are plain casts of one byte each, so a byte outside 0 to 5 still decodes, to
		/// an unnamed PSNColor value.
		/// </summary>
		private PSNColor blockadeColor;
		private PSNColor noBlockadeColor;
		private PSNColor switchLowColor;

		public int DelayForVoltageRise
		{
			get => delayForVoltageRise;
			set => SetProperty(ref delayForVoltageRise, value);
		}

		public int DelayForVoltageDrop
		{
			get => delayForVoltageDrop;
			set => SetProperty(ref delayForVoltageDrop, value);
		}

		public int TimeToUnlock
		{
			get => timeToUnlock;
			set => SetProperty(ref timeToUnlock, value);
		}

		public PSNColor BlockadeColor
		{
			get => blockadeColor;
			set => SetProperty(ref blockadeColor, value);
		}

		public PSNColor NoBlockadeColor
		{
			get => noBlockadeColor;
			set => SetProperty(ref noBlockadeColor, value);
		}

		public PSNColor SwitchLowColor
		{
			get => switchLowColor;
			set => SetProperty(ref switchLowColor, value);
		}

		/// <summary>
		/// Flags[i] maps to packet 1, byte 10 + i/8, bit i%8. For example, Flags[17] is byte 12,
		/// bit 1. The array is null until Initialize runs.
		/// </summary>
		public NamedBinding<bool>[] Flags { get; private set; }

		public CommunicationConfiguration Communication { get; private set; }

		public PSN3D_MLG()
		{
		}

		public PSN3D_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
		{
		}

		public override void Initialize()
		{
			base.Initialize();

			TreeFetcherStrategy = new ModulessLogicalTreeFetcherStrategy();

			ServiceStrategy = null;

			Communication = new CommunicationConfiguration();

			// Several labels repeat, so the position in the array, not the label, identifies the
			// bit. The list must keep 24 entries, because both Translate methods index 0 to 23.
			Flags = new[]
			{
			    new NamedBinding<bool>("Wejście dwustanowe nr 1", false),
			    new NamedBinding<bool>("Wejście dwustanowe nr 2", false),
			    new NamedBinding<bool>("Od przycisku", false),
			    new NamedBinding<bool>("Praca ciągła", false),
			    new NamedBinding<bool>("Wejście dwustanowe nr 1", false),
			    new NamedBinding<bool>("Wejście dwustanowe nr 2", false),
			    new NamedBinding<bool>("Przekaźnik nr 1", false),
			    new NamedBinding<bool>("Przekaźnik nr 2", false),
			    new NamedBinding<bool>("Odblokowanie", false),
			    new NamedBinding<bool>("Powielenie wejścia dwustanowego nr 1", false),
			    new NamedBinding<bool>("Powielenie wejścia dwustanowego nr 2", false),
			    new NamedBinding<bool>("Od przycisku", false),
			    new NamedBinding<bool>("Odblokowanie", false),
			    new NamedBinding<bool>("Powielenie wejścia dwustanowego nr 1", false),
			    new NamedBinding<bool>("Powielenie wejścia dwustanowego nr 2", false),
			    new NamedBinding<bool>("Od przycisku", false),
			    new NamedBinding<bool>("Wejście dwustanowe nr 1", false),
			    new NamedBinding<bool>("Wejście dwustanowe nr 2", false),

			    new NamedBinding<bool>("SPEC1", false),
			    new NamedBinding<bool>("SPEC2", false),
			    new NamedBinding<bool>("SPEC3", false),
			    new NamedBinding<bool>("SPEC4", false),
			    new NamedBinding<bool>("SPEC5", false),
			    new NamedBinding<bool>("SPEC6", false)
			};
		}

		public override void Translate(List<byte[]> rawData)
		{
			base.Translate(rawData);

			// BitConverter gives dash-separated hex, such as "0A-1B-2C" for bytes 13 to 15, and
			// removing the dashes yields "0A1B2C".
			SerialNumber = System.BitConverter.ToString(rawData[0], 13, 3).Replace("-", string.Empty);

			DelayForVoltageRise = rawData[1][1] * 10;
			DelayForVoltageDrop = rawData[1][2] * 10;
			TimeToUnlock = rawData[1][3];
			
			BlockadeColor = (PSNColor)rawData[1][4];
			NoBlockadeColor = (PSNColor)rawData[1][5];
			SwitchLowColor = (PSNColor)rawData[1][6];

			// A byte 10 of 0x05 sets Flags[0] and Flags[2] true and leaves Flags[1] and Flags[3]
			// to Flags[7] false.
			Flags[0].Prop = rawData[1][10].IsBitSet(0);
			Flags[1].Prop = rawData[1][10].IsBitSet(1);
			Flags[2].Prop = rawData[1][10].IsBitSet(2);
			Flags[3].Prop = rawData[1][10].IsBitSet(3);
			Flags[4].Prop = rawData[1][10].IsBitSet(4);
			Flags[5].Prop = rawData[1][10].IsBitSet(5);
			Flags[6].Prop = rawData[1][10].IsBitSet(6);
			Flags[7].Prop = rawData[1][10].IsBitSet(7);

			Flags[8].Prop = rawData[1][11].IsBitSet(0);
			Flags[9].Prop = rawData[1][11].IsBitSet(1);
			Flags[10].Prop = rawData[1][11].IsBitSet(2);
			Flags[11].Prop = rawData[1][11].IsBitSet(3);
			Flags[12].Prop = rawData[1][11].IsBitSet(4);
			Flags[13].Prop = rawData[1][11].IsBitSet(5);
			Flags[14].Prop = rawData[1][11].IsBitSet(6);
			Flags[15].Prop = rawData[1][11].IsBitSet(7);

			Flags[16].Prop = rawData[1][12].IsBitSet(0);
			Flags[17].Prop = rawData[1][12].IsBitSet(1);
			Flags[18].Prop = rawData[1][12].IsBitSet(2);
			Flags[19].Prop = rawData[1][12].IsBitSet(3);
			Flags[20].Prop = rawData[1][12].IsBitSet(4);
			Flags[21].Prop = rawData[1][12].IsBitSet(5);
			Flags[22].Prop = rawData[1][12].IsBitSet(6);
			Flags[23].Prop = rawData[1][12].IsBitSet(7);

			Communication.Bitrate = (PSNBitrate) rawData[2][1];
			Communication.Address = rawData[2][2];
			// Only bit 0 matters here: when it is set the protocol is IEC_870_5_103, otherwise
			// IEC_870_5_101.
			Communication.Protocol = rawData[2][3].IsBitSet(0) ? PSNProtocol.IEC_870_5_103 : PSNProtocol.IEC_870_5_101;

			// The label is always read from the last packet, however many packets the list holds.
			Header = StandardLabelTranslator.Translate(rawData[rawData.Count - 1], 16, 1);
		}

		public override List<byte[]> Translate()
		{
			// Bytes not written below keep whatever Cloner.DeepClone returns for Basis.
			var rawData = Cloner.DeepClone(Basis);

			SerialNumber.GetSerialBytesFromHex(rawData[0], 13, 3);

			// Integer division truncates, so 125 is stored as 12 and decodes back as 120. A value
			// of 2560 or more exceeds one byte after division and wraps modulo 256 in an unchecked
			// context.
			rawData[1][1] = (byte)(DelayForVoltageRise / 10);
			rawData[1][2] = (byte)(DelayForVoltageDrop / 10);
			rawData[1][3] = (byte)TimeToUnlock;
			
			rawData[1][4] = (byte)BlockadeColor;
			rawData[1][5] = (byte)NoBlockadeColor;
			rawData[1][6] = (byte)SwitchLowColor;

			// This uses the same layout as decoding: Flags[i] goes to byte 10 + i/8, bit i%8.
			rawData[1][10].ToggleBit(0, Flags[0].Prop);
			rawData[1][10].ToggleBit(1, Flags[1].Prop);
			rawData[1][10].ToggleBit(2, Flags[2].Prop);
			rawData[1][10].ToggleBit(3, Flags[3].Prop);
			rawData[1][10].ToggleBit(4, Flags[4].Prop);
			rawData[1][10].ToggleBit(5, Flags[5].Prop);
			rawData[1][10].ToggleBit(6, Flags[6].Prop);
			rawData[1][10].ToggleBit(7, Flags[7].Prop);

			rawData[1][11].ToggleBit(0, Flags[8].Prop);
			rawData[1][11].ToggleBit(1, Flags[9].Prop);
			rawData[1][11].ToggleBit(2, Flags[10].Prop);
			rawData[1][11].ToggleBit(3, Flags[11].Prop);
			rawData[1][11].ToggleBit(4, Flags[12].Prop);
			rawData[1][11].ToggleBit(5, Flags[13].Prop);
			rawData[1][11].ToggleBit(6, Flags[14].Prop);
			rawData[1][11].ToggleBit(7, Flags[15].Prop);

			rawData[1][12].ToggleBit(0, Flags[16].Prop);
			rawData[1][12].ToggleBit(1, Flags[17].Prop);
			rawData[1][12].ToggleBit(2, Flags[18].Prop);
			rawData[1][12].ToggleBit(3, Flags[19].Prop);
			rawData[1][12].ToggleBit(4, Flags[20].Prop);
			rawData[1][12].ToggleBit(5, Flags[21].Prop);
			rawData[1][12].ToggleBit(6, Flags[22].Prop);
			rawData[1][12].ToggleBit(7, Flags[23].Prop);

			rawData[2][1] = (byte) Communication.Bitrate;
			rawData[2][2] = (byte) Communication.Address;
			// Bit 0 of byte 3 stands for IEC_870_5_103. Other bits of that byte stay as they are
			// in Basis.
			rawData[2][3].ToggleBit(0, Communication.Protocol == PSNProtocol.IEC_870_5_103);

			StandardLabelTranslator.TranslateCopy(Header, 16, 1, rawData[rawData.Count - 1]);

			return rawData;
		}
	}
}
