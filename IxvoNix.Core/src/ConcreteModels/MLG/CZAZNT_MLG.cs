/*
 * Converts a device configuration between a list of raw half-pages and an object model for a
 * Modbus device with embedded I/O, alarms, users, labels, timers, safety modules, automations and
 * recorders. Initialize must run first, because it creates the sub-objects, comm ports and Modbus
 * fetch and write strategies that both Translate methods index into. Translate(raw) decodes fixed
 * half-page offsets into properties, then builds safety modules and automations and gives them the
 * decoded safety list. Translate() deep-copies Basis and overwrites only the fields it models, so
 * unmodelled bytes, and unmodelled bits of shared flag words, keep their read values.
 * PositionSafetyModules keeps each safety level in its previous device slot.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules.Tracks;
using IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO.IOStrategies;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace IxvoNix.Core.ConcreteModels.MLG
{
	public class CZAZNT_MLG : ZLGBase, IManagesSafetyModules, IHasTracks, IUsesSets, IContainsModuleNames, IContainsVersionDescription
	{
		#region Fields

		/// <summary>
		/// The *_HALFPAGE constants are indexes into the half-page list used by both Translate
		/// methods. The direct accesses in this class touch payload bytes 1 to 16 of a half-page,
		/// so a 16-bit word n of a half-page sits at byte offset 1 + 2n.
		/// </summary>
		public const int SAFETY_MODULES_LIST_CONFIG_HALFPAGE = 0x39;
		public const int LOCALIZATION_CONFIG_HALFPAGE = 0x41;
		public const int MODULES_NAMES_CONFIG_HALFPAGE = 0x42;
		public const int USERS_CONFIG_HALFPAGE = 0x49;
		public const int DEVICE_LABELS_HALFPAGE = 0x7D;
		public const int INPUTS_LABELS_HALFPAGE = 0x8C;
		public const int OUTPUTS_LABELS_HALFPAGE = 0xC8;
		public const int LED_LABELS_HALFPAGE = 0xE6;
		public const int CONFIGURABLE_EVENTS_LABELS_HALFPAGE = 0x113;
		public const int RECORDER_SIGNAL_LABELS_HALFPAGE = 0x4D3;
		public const int DEDICATED_TIMERS_CONFIG_HALFPAGE = 0x893;
		public const int ALARMS_CONFIG_HALFPAGE = 0x896;
		public const int GENERATORS_CONFIG_HALFPAGE = 0x8A6;
		public const int EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE = 0x8AE;
		public const int EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE = 0x8BE;
		public const int RS485_CONFIG_HALFPAGE = 0x8C8;
		public const int ETHERNET_CONFIG_HALFPAGE = 0x8CC;
		public const int FIELD_PARAMETERS_HALFPAGE = 0x8D8;
		public const int ANALOG_PARAMETERS_HALFPAGE = 0x8E4;
		public const int AUTOMATIONS_CONFIG_HALFPAGE = 0x8F0;
		public const int RECORDINGS_CONFIG_HALFPAGE = 0x92C;
		public const int SAFETY_CONFIG_HALFPAGE = 0x9A5;
		public const int HALF_PAGES_COUNT = 0xB25;
		/// <summary>
		/// Besides counting users, the value 12 is reused in Translate as a byte count in the
		/// user-name copy and as a word offset in the hardware-identifier and time-zone mappings.
		/// </summary>
		public const int NUMBER_OF_USERS = 12;
		public const int NUMBER_OF_ALARMS = 8;
		public const int NUMBER_OF_COMPARATORS = 32;
		public const int NUMBER_OF_GENERATORS = 8;
		/// <summary>
		/// Besides counting LEDs, 16 is used throughout as the payload width of one half-page and
		/// the length of one label line.
		/// </summary>
		public const int NUMBER_OF_LEDS = 16;
		/// <summary>
		/// Configurable module numbers start at 7. With 18 modules, ModulesNames covers numbers 7
		/// to 24.
		/// </summary>
		public const int START_NUMBER_CONFIGURABLE_MODULE = 7;
		public const int NUMBER_OF_COFIGURABLE_MODULES = 18;
		public const int RECORDER_SIGNALS_OFFSET = 64;
		/// <summary>
		/// Bus addresses of the internal modules listed in InternalModules. OUT_ADDRESS is written
		/// in decimal, 24, which is 0x18.
		/// </summary>
		public const int CPU1_ADDRESS = 0x03;
		public const int CPU2_ADDRESS = 0x1b;
		public const int STM_ADDRESS = 0x04;
		public const int INP_ADDRESS = 0x07;
		public const int OUT_ADDRESS = 24;
		public const int MKM485_ADDRESS = 0x00;
		/// <summary>
		/// Each module name takes six bytes on the device. The writer keeps at most five bytes of
		/// text, so at least one zero byte stays to end the name.
		/// </summary>
		public const int BYTES_PER_MODULE_NAME = 6;
		private const int MAX_NUMBER_OF_SAFETY_MDOULES = 64;
		private const int NUMBER_OF_AUTOMATIONS = 6;
		/// <summary>
		/// Fifteen is used both as the number of 16-byte lines in a full label (240 bytes) and as
		/// the half-page stride of each recorder block.
		/// </summary>
		private const int FULL_LABEL_LINES_LENGTH = 15;
		private const char LABEL_STRINGS_SEPARATOR = ';';

		/// <summary>
		/// Holds one entry per module run. Consecutive same-type modules read from the device are
		/// merged as levels of a single object.
		/// </summary>
		private SafeObservableCollection<SafetyModuleBase> safetyModules;
		private SafeObservableCollection<SafetyModuleBase> automations;
		/// <summary>
		/// Mirrors bit 7 of the recording properties word.
		/// </summary>
		private bool blockWriting;
		/// <summary>
		/// Taken from the low bits of the recording properties word. It is written back only while
		/// UseOverflowSignalization is set.
		/// </summary>
		private ushort recordingsFillThreshold;
		private bool useOverflowSignalization;
		private bool hasHighbreakRelayModule;
		private int set;
		private string configurationVersionDescription;
		/// <summary>
		/// Slot list read from the device. Index 0 always holds SafetyModuleShortInfo.Empty, and
		/// real entries follow in slot order.
		/// </summary>
		private IReadOnlyList<SafetyModuleShortInfo> safetyInfos;

		#endregion

		#region Properties

		public SafeObservableCollection<SafetyModuleBase> SafetyModules 
		{ 
			get => safetyModules; 
			set => SetProperty(ref safetyModules, value); 
		}

		public SafeObservableCollection<SafetyModuleBase> Automations
		{
			get => automations;
			set => SetProperty(ref automations, value);
		}

		public bool BlockWriting 
		{ 
			get => blockWriting; 
			set => SetProperty(ref blockWriting, value); 
		}

		public ushort RecordingsFillThreshold
		{
			get => recordingsFillThreshold;
			set => SetProperty(ref recordingsFillThreshold, value);
		}

		public bool UseOverflowSignalization
		{
			get => useOverflowSignalization;
			set => SetProperty(ref useOverflowSignalization, value);
		}
		public bool HasHighbreakRelayModule
		{
			get => hasHighbreakRelayModule;
			set => SetProperty(ref hasHighbreakRelayModule, value);
		}
		public int Set
		{
			get => set;
			set => SetProperty(ref set, value);
		}
		public string ConfigurationVersionDescription { 
			get => configurationVersionDescription; 
			set => SetProperty(ref configurationVersionDescription, value); 
		}
		/// <summary>
		/// Replaced as a whole array on each read. Modules that use the list get copies, while
		/// automations receive this same array.
		/// </summary>
		public IReadOnlyList<SafetyModuleShortInfo> SafetyInfos {
			get => safetyInfos; 
			set => SetProperty(ref safetyInfos, value); 
		}

		public FieldParametersConfiguration FieldParameters { get; set; }
		public AnalogParametersConfiguration AnalogParameters { get; set; }
		public EmbeddedIOConfiguration EmbeddedIO { get; set; }
		public RecorderConfiguration[] Recorders { get; set; }
		public LocalizationConfiguration Localization { get; set; }
		public CZAZNTUser[] UsersConfig { get; set; }
		public TimeConfigurations Timers { get; set; }
		public AlarmSet[] Alarms { get; set; }
		public ComparatorConfiguration[] Comparators { get; set; }
		public GeneratorConfiguration[] Generators { get; set; }
		public NamedBinding<string>[] ModulesNames { get; set; }
		public CZAZNTLed[] Leds { get; set; }
		public InternalModuleInfo[] InternalModules { get; set; }
		public UserEventDefinition[] UserEventDefinitions { get; set; }
		public TriggerMask[] UserDefinedSignals { get; set; }
		/// <summary>
		/// Exposes the same collection instance through the read-only interface.
		/// </summary>
		IReadOnlyList<SafetyModuleBase> IManagesSafetyModules.SafetyModules => SafetyModules;
		/// <summary>
		/// Rebuilt on every access from ModulesNames, keyed by position plus 7. For example,
		/// ModulesNames[0] becomes key 7 and ModulesNames[17] becomes key 24. It is excluded from
		/// JSON because it is derived.
		/// </summary>
		[JsonIgnore]
		public IReadOnlyDictionary<byte, string> ModuleNames => ModulesNames
			.Select((x, i) => (index: (byte)(i + START_NUMBER_CONFIGURABLE_MODULE), name: x.Prop)).ToDictionary(x => x.index, x => x.name);

		/// <summary>
		/// The three user levels offered. Translate(raw) takes a user's level from the low three
		/// bits of its level word.
		/// </summary>
		public ValueDescription[] AvailableAccessLevels { get; } = new ValueDescription[]
		{
			EnumHelper.GetValueDescription(CZAZNTUserLevel.CONTROL),
			EnumHelper.GetValueDescription(CZAZNTUserLevel.EDIT),
			EnumHelper.GetValueDescription(CZAZNTUserLevel.ADMIN)
		};

		#endregion

		/// <summary>
		/// Constructor used by Json.NET. It runs no initialization, so this class's own collections
		/// stay null until they are deserialized or Initialize runs.
		/// </summary>
		[JsonConstructor]
		private CZAZNT_MLG()
		{ }

		/// <summary>
		/// Only forwards to the base. Initialize is not called here and must be run before either
		/// Translate method.
		/// </summary>
		public CZAZNT_MLG(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent)
		{
		}

		public override void Initialize()
		{
			base.Initialize();

			IsModbusDevice = true;

			// Configuration is fetched and written through the Modbus strategies; no service
			// strategy is set.
			FetcherStrategy = new ModbusDeviceConfigurationFetcher();
			WriterStrategy = new ModbusDeviceConfigurationWriter();
			ServiceStrategy = null;

			// Clearing first keeps repeated calls from piling up ports. Order matters: Translate
			// treats CommPorts[0] as the Ethernet port spanning 11 half-pages and CommPorts[1] to
			// [4] as the four RS485 half-pages.
			CommPorts.Clear();
			CommPorts.Add(new CZAZNTEthernetCommPort() { Name = "Port Komunikacyjny 1 - Ethernet" });
			CommPorts.Add(new CZAZNTSerialCommPort() { Name = "Port Komunikacyjny 2 - RS485" });
			CommPorts.Add(new CZAZNTSerialCommPort() { Name = "Port Komunikacyjny 3 - RS485" });
			CommPorts.Add(new CZAZNTSerialCommPort() { Name = "Port Komunikacyjny 4 - RS485" });
			CommPorts.Add(new CZAZNTSerialCommPort() { Name = "Port Komunikacyjny 5 - RS485" });

			FieldParameters = new FieldParametersConfiguration();
			AnalogParameters = new AnalogParametersConfiguration();
			EmbeddedIO = new EmbeddedIOConfiguration(this);
			Timers = new TimeConfigurations();
			// Creates NUMBER_OF_USERS + 1 entries, named from 1. Both Translate methods walk every
			// entry at a stride of four half-pages.
			UsersConfig = Enumerable.Range(1, NUMBER_OF_USERS + 1).Select(i => new CZAZNTUser("Użytkownik " + i)).ToArray();
			SafetyInfos = Array.Empty<SafetyModuleShortInfo>();
			SafetyModules = new SafeObservableCollection<SafetyModuleBase>();
			Automations = new SafeObservableCollection<SafetyModuleBase>();

			// Date lives in registers 0x60 to 0x63 and time in 0x64 to 0x67, both read and written
			// as registers.
			DateAndTime = DataGroup.Create("DATETIME",
				new MemorySector("DATE", 0x60, 0x63, ModbusAccess.ReadRegister, ModbusAccess.WriteRegister),
				new MemorySector("TIME", 0x64, 0x67, ModbusAccess.ReadRegister, ModbusAccess.WriteRegister));

			// The automation statuses are read once from the database table and passed to each of
			// the eight recorders.
			var automationStatuses = IxvoNixDatabaseConnection.Read<AutomationStatus>("CZAZNT_AUTOMATION_STATUSES").ToArray();

			// Creates 64 signals indexed 0 to 63 and named from 1. This same array is passed to
			// every recorder and is the one whose names Translate(raw) fills from the
			// recorder-signal labels.
			UserDefinedSignals = Enumerable.Range(0, 64).Select(i => new TriggerMask("Sygnał " + (i + 1), "SYG" + (i + 1), i)).ToArray();
			Recorders = Enumerable.Range(1, 8).Select(x => new RecorderConfiguration("Rejestrator " + x, automationStatuses, UserDefinedSignals)).ToArray();
			Alarms = Enumerable.Range(1, NUMBER_OF_ALARMS).Select(x => new AlarmSet("Alarm " + x)).ToArray();
			Comparators = Enumerable.Range(1, NUMBER_OF_COMPARATORS).Select(x => new ComparatorConfiguration("Komparator " + x)).ToArray();
			Generators = Enumerable.Range(1, NUMBER_OF_GENERATORS).Select(x => new GeneratorConfiguration("Generator " + x)).ToArray();
			// One empty name binding per configurable module, numbered 7 to 24, filled by
			// Translate(raw).
			ModulesNames = Enumerable.Range(START_NUMBER_CONFIGURABLE_MODULE, NUMBER_OF_COFIGURABLE_MODULES).Select(x => new NamedBinding<string>("Moduł " + x, string.Empty)).ToArray();
			// LEDs are numbered 1 to 16 as bytes. The label loops in both Translate methods
			// address them by array position 0 to 15.
			Leds = Enumerable.Range(1, NUMBER_OF_LEDS).Select(x => new CZAZNTLed(this, "Led " + x, (byte)x)).ToArray();
			Localization = new LocalizationConfiguration();
			// User events are numbered 1 to 64, and each gets a 15-half-page label block.
			UserEventDefinitions = Enumerable.Range(1, 64).Select(i => new UserEventDefinition(i)).ToArray();

			InternalModules = new InternalModuleInfo[]
			{
				new InternalModuleInfo("MDS-CPU1", CPU1_ADDRESS),
				new InternalModuleInfo("MDS-CPU2", CPU2_ADDRESS),
				new InternalModuleInfo("MKM", STM_ADDRESS),
				new InternalModuleInfo("MPW-INP", INP_ADDRESS),
				new InternalModuleInfo("MPW-OUT", OUT_ADDRESS),
				new InternalModuleInfo("MKM-485", MKM485_ADDRESS)
			};
		}

		public override void Translate(List<byte[]> raw)
		{
			base.Translate(raw);
			// Each input track owns one half-page: filtration times at bytes 1 and 3, the
			// threshold word at 5, and the vanish threshold at 7.
			EmbeddedIO.Inputs.Indexed((track, i) =>
			{
				track.FilitrationExcitementTime = Translator.ToUInt16(raw[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 1);
				track.FilitrationVanishTime = Translator.ToUInt16(raw[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 3);
				// Bit 15 of the threshold word is the input voltage flag, and the low 15 bits are
				// the threshold. For example, 0x8064 gives InputVoltage true and
				// ExcitementThreshold 100.
				var thresh = Translator.ToUInt16(raw[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 5);
				track.InputVoltage = ((thresh >> 15) > 0);
				track.ExcitementThreshold = Convert.ToUInt16(thresh & ~(1 << 15));
				track.VanishThreshold = Translator.ToUInt16(raw[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 7);
			});

			// Level-impulse outputs take the first output half-pages in enumeration order, and the
			// other outputs follow them. With two level-impulse tracks, the first other output
			// reads EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + 2.
			var levelImpulseTracks = EmbeddedIO.Outputs.OfType<LevelImpulseSOLVATIXTrack>().ToArray();

			levelImpulseTracks.Indexed((track, i) =>
			{
				track.ExcitementDelay = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 1);
				track.VanishDelay = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 3);
				track.MinimumExcitementTime = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 5);
				track.MaximumExcitementTime = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 7);
				// Level control is inferred when the maximum is zero and the minimum is not. This
				// is the same encoding Translate() writes back.
				track.UseLevelControl = track.MaximumExcitementTime == 0 && track.MinimumExcitementTime > 0;
			});

			// Except keeps the remaining outputs in their original order. Each index is shifted
			// past the level-impulse block.
			EmbeddedIO.Outputs.Except(levelImpulseTracks).Indexed((track, i) =>
			{
				track.ExcitementDelay = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 1);
				track.VanishDelay = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 3);
				track.MinimumExcitementTime = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 5);
				track.MaximumExcitementTime = Translator.ToUInt16(raw[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 7);
			});

			// The 18 names form one 108-byte stream over 16-byte payloads. Stream byte i comes
			// from half-page i / 16 at offset i % 16 + 1. For example, name 2 covers stream bytes
			// 12 to 17: offsets 13 to 16 of the first half-page and offsets 1 to 2 of the next.
			byte[] buffer = new byte[BYTES_PER_MODULE_NAME];
			for (int i = 0; i < ModulesNames.Length * BYTES_PER_MODULE_NAME; i++)
			{
				buffer[i % BYTES_PER_MODULE_NAME] = raw[MODULES_NAMES_CONFIG_HALFPAGE + (i / NUMBER_OF_LEDS)][(i % NUMBER_OF_LEDS) + 1];
				// When six bytes are collected, they are pair-swapped and cut at the first zero
				// byte. The buffer is fully overwritten for each name.
				if ((i + 1) % BYTES_PER_MODULE_NAME == 0)
				{
					byte[] temp = ModbusUtils.ReverseByPairs(buffer).TakeWhile(x => x != 0).ToArray();
					ModulesNames[i / BYTES_PER_MODULE_NAME].Prop = Encoding.UTF8.GetString(temp);
				}
			}

			// Each alarm spans two half-pages. The On flags word is at byte 1 with six date parts
			// at bytes 3 to 13. The Off flags word is at byte 15, with its six parts at bytes 1 to
			// 11 of the next half-page.
			for (int i = 0; i < Alarms.Length; i++)
			{
				ushort enabled = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 1);
				ushort year = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 3);
				ushort month = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 5);
				ushort day = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 7);
				ushort hour = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 9);
				ushort minute = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 11);
				ushort second = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 13);

				// In the flags word, bit 15 enables the alarm, bit 7 enables weekday matching, and
				// bits 0 to 6 select one weekday each.
				Alarms[i].On.Enabled = BitUtils.IsBitSet(enabled, 15);
				Alarms[i].On.WeekdaysEnabled = BitUtils.IsBitSet(enabled, 7);
				Alarms[i].On.DatePartsValues = new ushort[6] { year, month, day, hour, minute, second };
				// A date part of 0xFFFF means that part is not used. The enable flags are taken
				// before the values are zeroed below.
				Alarms[i].On.DatePartsEnabledBits = Alarms[i].On.DatePartsValues.Select(x => x != 0xFFFF).ToArray();
				Alarms[i].On.WeekdaysEnabledBits = new bool[7] { BitUtils.IsBitSet(enabled, 0), BitUtils.IsBitSet(enabled, 1), BitUtils.IsBitSet(enabled, 2), BitUtils.IsBitSet(enabled, 3), BitUtils.IsBitSet(enabled, 4), BitUtils.IsBitSet(enabled, 5), BitUtils.IsBitSet(enabled, 6) };

				enabled = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i], 15);
				year = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 1);
				month = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 3);
				day = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 5);
				hour = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 7);
				minute = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 9);
				second = Translator.ToUInt16(raw[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 11);

				Alarms[i].Off.Enabled = BitUtils.IsBitSet(enabled, 15);
				Alarms[i].Off.WeekdaysEnabled = BitUtils.IsBitSet(enabled, 7);
				Alarms[i].Off.DatePartsValues = new ushort[6] { year, month, day, hour, minute, second };
				Alarms[i].Off.DatePartsEnabledBits = Alarms[i].Off.DatePartsValues.Select(x => x != 0xFFFF).ToArray();
				Alarms[i].Off.WeekdaysEnabledBits = new bool[7] { BitUtils.IsBitSet(enabled, 0), BitUtils.IsBitSet(enabled, 1), BitUtils.IsBitSet(enabled, 2), BitUtils.IsBitSet(enabled, 3), BitUtils.IsBitSet(enabled, 4), BitUtils.IsBitSet(enabled, 5), BitUtils.IsBitSet(enabled, 6) };

				// Unused parts are stored as 0 in the model. Translate() turns them back into
				// 0xFFFF from their enable flags.
				for (int j = 0; j < 6; j++)
				{
					Alarms[i].On.DatePartsValues[j] = Alarms[i].On.DatePartsEnabledBits[j] ? Alarms[i].On.DatePartsValues[j] : (ushort)0;
					Alarms[i].Off.DatePartsValues[j] = Alarms[i].Off.DatePartsEnabledBits[j] ? Alarms[i].Off.DatePartsValues[j] : (ushort)0;
				}
			}

			// Each user owns four half-pages. Its 22-byte name is made of bytes 5 to 16 of the
			// first half-page followed by bytes 1 to 10 of the second, while the pin is at byte 1
			// and the level at byte 3.
			buffer = new byte[22];

			for (int i = 0; i < UsersConfig.Length; i++)
			{
				int index = USERS_CONFIG_HALFPAGE + 4 * i;
				ushort pin = Translator.ToUInt16(raw[index], 1);
				Array.Copy(raw[index], 5, buffer, 0, NUMBER_OF_USERS);
				Array.Copy(raw[index + 1], 1, buffer, NUMBER_OF_USERS, 10);
				byte[] temp = ModbusUtils.ReverseByPairs(buffer).TakeWhile(x => x != 0).ToArray();
				// Pins 0 to 9999 become text. Values of 10000 or above mean no pin and become
				// empty, and Translate() writes 10000 when the pin text does not parse.
				UsersConfig[i].Pin = pin < 10000 ? pin.ToString() : String.Empty;
				UsersConfig[i].Level = (CZAZNTUserLevel)(Translator.ToUInt16(raw[index], 3) & 0x7);
				UsersConfig[i].Name = Encoding.UTF8.GetString(temp);
			}

			// The device label is 15 half-pages of 16 bytes, 240 in all. It is decoded as UTF-8
			// and split at ';'.
			int bufAddress = 0;
			buffer = new byte[FULL_LABEL_LINES_LENGTH * NUMBER_OF_LEDS];
			for (int i = 0; i < FULL_LABEL_LINES_LENGTH; i++)
			{
				Array.Copy(raw[DEVICE_LABELS_HALFPAGE + i], 1, buffer, bufAddress, NUMBER_OF_LEDS);
				bufAddress += NUMBER_OF_LEDS;
			}
			var labels = Encoding.UTF8.GetString(buffer, 0, bufAddress).Split(LABEL_STRINGS_SEPARATOR);
			bufAddress = 0;
			// Translate() writes "header;version;" followed by padding, which splits into at least
			// three parts. With fewer parts, Header and ConfigurationVersionDescription keep their
			// previous values.
			if (labels.Length > 2)
			{
				Header = labels[0];
				ConfigurationVersionDescription = labels[1];
			}

			// Only configurable inputs get labels, but every input keeps its three-half-page slot,
			// so the offset uses the position among all inputs. The first two half-pages of a slot
			// hold the two 16-byte lines, pair-swapped before decoding.
			for (int i = 0; i < EmbeddedIO.Inputs.Count; i++)
			{
				if (EmbeddedIO.Inputs[i].IsFunctionConfigurable)
				{
					var line1 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[INPUTS_LABELS_HALFPAGE + 3 * i], 1, NUMBER_OF_LEDS));
					var line2 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[INPUTS_LABELS_HALFPAGE + 3 * i + 1], 1, NUMBER_OF_LEDS));
					EmbeddedIO.Inputs[i].Header = StandardLabelTranslator.Translate(line1, line2, NUMBER_OF_LEDS, 0);
				}
			}

			for (int i = 0; i < EmbeddedIO.Outputs.Count; i++)
			{
				if (EmbeddedIO.Outputs[i].IsFunctionConfigurable)
				{
					var line1 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[OUTPUTS_LABELS_HALFPAGE + 3 * i], 1, NUMBER_OF_LEDS));
					var line2 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[OUTPUTS_LABELS_HALFPAGE + 3 * i + 1], 1, NUMBER_OF_LEDS));
					EmbeddedIO.Outputs[i].Header = StandardLabelTranslator.Translate(line1, line2, NUMBER_OF_LEDS, 0);
				}
			}

			// Every LED owns two half-pages, one per 16-byte label line.
			for (int i = 0; i < NUMBER_OF_LEDS; i++)
			{
				var line1 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[LED_LABELS_HALFPAGE + 2 * i], 1, NUMBER_OF_LEDS));
				var line2 = ModbusUtils.ReverseByPairs(new ArraySegment<byte>(raw[LED_LABELS_HALFPAGE + 2 * i + 1], 1, NUMBER_OF_LEDS));
				Leds[i].Header = StandardLabelTranslator.Translate(line1, line2, NUMBER_OF_LEDS, 0);
			}

			// Each user event has 15 half-pages at CONFIGURABLE_EVENTS_LABELS_HALFPAGE + 15i. The
			// 240-byte buffer from the device label is reused, and bufAddress is reset after each
			// event. Name and description are trimmed here, while signal labels below are not.
			for (int i = 0; i < UserEventDefinitions.Length; i++)
			{
				for (int l = 0; l < FULL_LABEL_LINES_LENGTH; l++)
				{
					Array.Copy(raw[CONFIGURABLE_EVENTS_LABELS_HALFPAGE + i * FULL_LABEL_LINES_LENGTH + l], 1, buffer, bufAddress, NUMBER_OF_LEDS);
					bufAddress += NUMBER_OF_LEDS;
				}
				var userEventLabels = Encoding.UTF8.GetString(buffer, 0, bufAddress).Split(LABEL_STRINGS_SEPARATOR);
				bufAddress = 0;
				if (userEventLabels.Length >= 2)
				{
					UserEventDefinitions[i].Name = userEventLabels[0].Trim();
					UserEventDefinitions[i].Description = userEventLabels[1].Trim();
				}
			}

			// Recorder signal labels use the same 15-half-page layout starting at
			// RECORDER_SIGNAL_LABELS_HALFPAGE.
			for (int i = 0; i < UserDefinedSignals.Length; i++)
			{
				for (int l = 0; l < FULL_LABEL_LINES_LENGTH; l++)
				{
					Array.Copy(raw[RECORDER_SIGNAL_LABELS_HALFPAGE + i * FULL_LABEL_LINES_LENGTH + l], 1, buffer, bufAddress, NUMBER_OF_LEDS);
					bufAddress += NUMBER_OF_LEDS;
				}
				var recorderSignalLabels = Encoding.UTF8.GetString(buffer, 0, bufAddress).Split(LABEL_STRINGS_SEPARATOR);
				bufAddress = 0;
				if (recorderSignalLabels.Length >= 2)
				{
					UserDefinedSignals[i].Name = recorderSignalLabels[0];
					UserDefinedSignals[i].Description = recorderSignalLabels[1];
				}
			}

			// Each half-page holds eight timer words, so timer index n sits at half-page n / 8,
			// byte 1 + (2n % 16). For example, index 10 is at half-page +1, byte 5. A stored 0
			// means the timer is disabled.
			for (int i = 0; i < Timers.MainDedicatedTimers.Length; i++)
			{
				int timerIndex = Timers.MainDedicatedTimers[i].Index;
				Timers.MainDedicatedTimers[i].Value = Translator.ToUInt16(raw[DEDICATED_TIMERS_CONFIG_HALFPAGE + timerIndex / 8], 1 + (timerIndex * 2) % 16);
				Timers.MainDedicatedTimers[i].Enabled = Timers.MainDedicatedTimers[i].Value > 0;
			}

			for (int i = 0; i < Timers.AdditionalDedicatedTimers.Length; i++)
			{
				int timerIndex = Timers.AdditionalDedicatedTimers[i].Index;
				Timers.AdditionalDedicatedTimers[i].Value = Translator.ToUInt16(raw[DEDICATED_TIMERS_CONFIG_HALFPAGE + timerIndex / 8], 1 + (timerIndex * 2) % 16);
				Timers.AdditionalDedicatedTimers[i].Enabled = Timers.AdditionalDedicatedTimers[i].Value > 0;
			}

			// Each generator owns one half-page with period, offset and fill at bytes 1, 3 and 5.
			// It counts as enabled when any of them is nonzero.
			for (int i = 0; i < Generators.Length; i++)
			{
				Generators[i].Period = Translator.ToUInt16(raw[GENERATORS_CONFIG_HALFPAGE + i], 1);
				Generators[i].Offset = Translator.ToUInt16(raw[GENERATORS_CONFIG_HALFPAGE + i], 3);
				Generators[i].Fill = Translator.ToUInt16(raw[GENERATORS_CONFIG_HALFPAGE + i], 5);
				Generators[i].Enabled = Generators[i].Period > 0 || Generators[i].Offset > 0 || Generators[i].Fill > 0;
			}

			// Field-parameter words are numbered across half-pages: word w sits at half-page w /
			// 8, byte 1 + 2(w % 8). Execution is word 0, and the three connectors' identifiers are
			// words 1 to 3, 4 to 11 and 12 to 19, hence the +4 and +12 below. For example,
			// third-connector i = 5 is word 17, at half-page +2, byte 3.
			FieldParameters.Execution = (CZAZ_EXECUTION)Translator.ToUInt16(raw[FIELD_PARAMETERS_HALFPAGE], 1);
			// A fresh array sized 3, 8 and 8 is filled. The loop bounds come from the current
			// FieldParameters.HardwareConfiguration lengths.
			var hardwareConfig = new HardwareConnectorConfiguration[3] 
			    { 
			        new HardwareConnectorConfiguration(3),
			        new HardwareConnectorConfiguration(8),
			        new HardwareConnectorConfiguration(8)
			    };
			for (int i = 0; i < FieldParameters.HardwareConfiguration[0].Identificators.Length; i++)
			{
				hardwareConfig[0].Identificators[i] = Translator.ToUInt16(raw[FIELD_PARAMETERS_HALFPAGE], 3 + 2 * i);
			}
			for (int i = 0; i < FieldParameters.HardwareConfiguration[1].Identificators.Length; i++)
			{
				hardwareConfig[1].Identificators[i] = Translator.ToUInt16(raw[FIELD_PARAMETERS_HALFPAGE + (i + 4) / 8], 1 + ((i + 4) % 8) * 2);
			}
			for (int i = 0; i < FieldParameters.HardwareConfiguration[2].Identificators.Length; i++)
			{
				hardwareConfig[2].Identificators[i] = Translator.ToUInt16(raw[FIELD_PARAMETERS_HALFPAGE + (i + NUMBER_OF_USERS) / 8], 1 + ((i + 12) % 8) * 2);
			}

			// If every identifier reads as zero, the IDs of child devices are used instead. They
			// are looked up by bus address: 7 to 9 for the first connector, 8 to 15 for the second
			// and 16 to 23 for the third. A missing child gives 0.
			if (Array.TrueForAll(hardwareConfig, x => Array.TrueForAll(x.Identificators, y => y == 0x0000)))
			{
				for (int i = 0; i < 3 && i < hardwareConfig[0].Identificators.Length; i++)
					hardwareConfig[0].Identificators[i] = (ushort)(Children.FirstOrDefault(x => x.Address == (7 + i))?.ID ?? 0);
				for (int i = 0; i < 8 && i < hardwareConfig[1].Identificators.Length; i++)
					hardwareConfig[1].Identificators[i] = (ushort)(Children.FirstOrDefault(x => x.Address == (8 + i))?.ID ?? 0);
				for (int i = 0; i < 8 && i < hardwareConfig[2].Identificators.Length; i++)
					hardwareConfig[2].Identificators[i] = (ushort)(Children.FirstOrDefault(x => x.Address == (16 + i))?.ID ?? 0);
			}
			FieldParameters.HardwareConfiguration = hardwareConfig;

			// After the identifiers, half-page +2 holds two key words at bytes 9 and 11, the
			// backup set at byte 13 and the primary set at byte 14 as single bytes. The word at
			// byte 15 holds one bit per Timers flag.
			FieldParameters.SolidLogicKey = (CZAZNT_LOGIC)Translator.ToUInt16(raw[FIELD_PARAMETERS_HALFPAGE + 2], 9);
			FieldParameters.SchematicKey = (CZAZNT_SCHEMATIC)Translator.ToUInt16(raw[FIELD_PARAMETERS_HALFPAGE + 2], 11);
			FieldParameters.PrimarySet = (SETS)raw[FIELD_PARAMETERS_HALFPAGE + 2][14];
			FieldParameters.BackupSet = (SETS)raw[FIELD_PARAMETERS_HALFPAGE + 2][13];
			ushort savedSettings = Translator.ToUInt16(raw[FIELD_PARAMETERS_HALFPAGE + 2], 15);
			for (int i = 0; i < Timers.Flags.Length; i++)
			{
				Timers.Flags[i].Prop = BitUtils.IsBitSet(savedSettings, i);
			}

			// Additional bindings are module and track byte pairs. Bindings 0, 5, 1 and 6 fill
			// bytes 1 to 8 of half-page +3 in that order, and bindings 2 to 4 fill bytes 1 to 6 of
			// half-page +11.
			FieldParameters.AdditionalBindings[0].Module = raw[FIELD_PARAMETERS_HALFPAGE + 3][1];
			FieldParameters.AdditionalBindings[0].Track = raw[FIELD_PARAMETERS_HALFPAGE + 3][2];
			FieldParameters.AdditionalBindings[1].Module = raw[FIELD_PARAMETERS_HALFPAGE + 3][5];
			FieldParameters.AdditionalBindings[1].Track = raw[FIELD_PARAMETERS_HALFPAGE + 3][6];
			FieldParameters.AdditionalBindings[2].Module = raw[FIELD_PARAMETERS_HALFPAGE + 11][1];
			FieldParameters.AdditionalBindings[2].Track = raw[FIELD_PARAMETERS_HALFPAGE + 11][2];
			FieldParameters.AdditionalBindings[3].Module = raw[FIELD_PARAMETERS_HALFPAGE + 11][3];
			FieldParameters.AdditionalBindings[3].Track = raw[FIELD_PARAMETERS_HALFPAGE + 11][4];
			FieldParameters.AdditionalBindings[4].Module = raw[FIELD_PARAMETERS_HALFPAGE + 11][5];
			FieldParameters.AdditionalBindings[4].Track = raw[FIELD_PARAMETERS_HALFPAGE + 11][6];
			FieldParameters.AdditionalBindings[5].Module = raw[FIELD_PARAMETERS_HALFPAGE + 3][3];
			FieldParameters.AdditionalBindings[5].Track = raw[FIELD_PARAMETERS_HALFPAGE + 3][4];
			FieldParameters.AdditionalBindings[6].Module = raw[FIELD_PARAMETERS_HALFPAGE + 3][7];
			FieldParameters.AdditionalBindings[6].Track = raw[FIELD_PARAMETERS_HALFPAGE + 3][8];
			// Bit i of this little-endian uint32 at bytes 9 to 12 of half-page +3 negates
			// confirmation i.
			uint confirmationsNegations = Translator.ToUInt32(raw[FIELD_PARAMETERS_HALFPAGE + 3], 9, Endianness.LittleEndian);
			// Confirmation i starts at stream offset 2i + 13 counted from half-page +3, and
			// bitIndex holds a byte offset. For example, i = 0 uses half-page +3 bytes 13 to 14, i
			// = 2 gives 17 and uses +4 bytes 1 to 2, and i = 21 uses +6 bytes 7 to 8. Binding 22
			// would land at +6 bytes 9 to 10, so it is moved to +7 bytes 1 to 2.
			FieldParameters.Confirmations.Indexed((binding, i) =>
			{
				int index = FIELD_PARAMETERS_HALFPAGE + 3 + (i * 2 + 13) / 16;
				int bitIndex = (i * 2 + 13) % 16;
				if(i == 22)
				{
					index++;
					bitIndex = 1;
				}
				binding.Module = raw[index][bitIndex];
				binding.Track = raw[index][bitIndex + 1];
				binding.Negation = BitUtils.IsBitSet(confirmationsNegations, i);
			});

			// Control negation bits come from the little-endian uint32 at bytes 13 to 16 of
			// half-page +6.
			uint controlNegations = Translator.ToUInt32(raw[FIELD_PARAMETERS_HALFPAGE + 6], 13, Endianness.LittleEndian);
			// Control binding i starts at stream offset 2i + 9 counted from half-page +7. For
			// example, i = 0 uses +7 bytes 9 to 10 and i = 4 uses +8 bytes 1 to 2. Binding 22
			// computes to +10 byte 5 and is shifted by two to bytes 7 to 8, so this loop never
			// writes bytes 5 to 6 there.
			FieldParameters.Control.Indexed((binding, i) =>
			{
				int index = FIELD_PARAMETERS_HALFPAGE + 7 + (i * 2 + 9) / 16;
				int bitIndex = (i * 2 + 9) % 16;
				if (i == 22)
				{
					bitIndex += 2;
				}
				binding.Module = raw[index][bitIndex];
				binding.Track = raw[index][bitIndex + 1];
				binding.Negation = BitUtils.IsBitSet(controlNegations, i);
			});

			// Frequency is word 0. Check flags are bits 6, 7, 14 and 15 of the word at byte 3, and
			// the thresholds are four-byte floats at the given byte offsets of half-pages +9 to
			// +11.
			AnalogParameters.Frequency = (FREQUENCY)Translator.ToUInt16(raw[ANALOG_PARAMETERS_HALFPAGE], 1);

			ushort checkFlags = Translator.ToUInt16(raw[ANALOG_PARAMETERS_HALFPAGE], 3);
			AnalogParameters.CheckDeviceWorkSpan = BitUtils.IsBitSet(checkFlags, 6);
			AnalogParameters.CheckPKWCounter = BitUtils.IsBitSet(checkFlags, 7);
			AnalogParameters.CheckSpanWithoutConnectorOperations = BitUtils.IsBitSet(checkFlags, 14);
			AnalogParameters.CheckOnOffOperationsCounters = BitUtils.IsBitSet(checkFlags, 15);

			AnalogParameters.BaseCurrent = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 9], 9);
			AnalogParameters.CharacteristicAngle = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 9], 13);
			AnalogParameters.BlockadeMagnetCurrent = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 10], 1);
			AnalogParameters.BLKBlockadeVoltage = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 10], 5);
			AnalogParameters.PKWCounterThreshold = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 10], 9);
			AnalogParameters.DeviceWorkSpanThreshold = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 10], 13);
			AnalogParameters.OnOffOperationsCounterThreshold = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 11], 1);
			AnalogParameters.SpanWithoutConnectorOperationsThreshold = Translator.ToFloat(raw[ANALOG_PARAMETERS_HALFPAGE + 11], 5);

			// The language is stored as two ASCII characters matched to CZAZNT_LANGUAGE by name.
			// If no name matches, TryParse leaves the enum's default value.
			Enum.TryParse(Encoding.ASCII.GetString(raw[LOCALIZATION_CONFIG_HALFPAGE], 1, 2), out CZAZNT_LANGUAGE language);
			Localization.Language = language;
			// The zone is stored as a signed offset, and the enum value is the stored value plus
			// 12. For example, a stored -2 gives zone 10. Translate() subtracts 12 again.
			Localization.Zone = (CZAZNT_TIME_ZONE)(Translator.ToInt16(raw[LOCALIZATION_CONFIG_HALFPAGE], 3) + NUMBER_OF_USERS);
			Localization.DeviceCommunicationAddress = Translator.ToUInt16(raw[LOCALIZATION_CONFIG_HALFPAGE], 5);
			Localization.TimeSynchronizationCommModule = raw[LOCALIZATION_CONFIG_HALFPAGE][7];
			Localization.TimeSynchronizationCommPort = raw[LOCALIZATION_CONFIG_HALFPAGE][8];
			Localization.TimeSynchronizationEthernetPort = Translator.ToUInt16(raw[LOCALIZATION_CONFIG_HALFPAGE], 9);
			// The serial number is a big-endian uint32 at bytes 13 to 16, shown as uppercase hex
			// with at least six digits. For example, 0x1A2B becomes "001A2B".
			SerialNumber = Translator.ToUInt32(raw[LOCALIZATION_CONFIG_HALFPAGE], 13, Endianness.BigEndian).ToString("X6");

			// modulesToWrite gets every module separately for translation, while
			// MultiLevelModulesToWrite gets one entry per run of same-type modules.
			var modulesToWrite = new List<SafetyModuleBase>(MAX_NUMBER_OF_SAFETY_MDOULES);
			var MultiLevelModulesToWrite = new List<SafetyModuleBase>(MAX_NUMBER_OF_SAFETY_MDOULES);
			var safetyModuleDevice = new List<SafetyModuleShortInfo>(MAX_NUMBER_OF_SAFETY_MDOULES);
			safetyModuleDevice.Add(SafetyModuleShortInfo.Empty); // Modules are indexed from 1.

			// There are 64 list cells, eight per half-page, and each module owns six half-pages at
			// SAFETY_CONFIG_HALFPAGE + 6i with its identifier at byte 3. For example, i = 9 reads
			// list half-page +1, byte 3, and the module half-pages start at +54.
			for (int i = 0; i < MAX_NUMBER_OF_SAFETY_MDOULES; i++)
			{
				ushort cellData = Translator.ToUInt16(raw[SAFETY_MODULES_LIST_CONFIG_HALFPAGE + (i / 8)], 1 + (i * 2) % 16);
				ushort moduleData = Translator.ToUInt16(raw[SAFETY_CONFIG_HALFPAGE + 6 * i], 3);
				// A zero cell is an empty slot and is skipped without logging.
				if (cellData > 0)
				{
					if (cellData == moduleData)
					{
						// The module's Basis holds the six half-page arrays from raw itself, not
						// copies.
						var module = SafetyModuleFactory.Create(moduleData);
						module.Basis = (raw.Skip(SAFETY_CONFIG_HALFPAGE + 6 * i).Take(6).ToList());
						// Only the most recent group is compared, so same-type modules separated
						// by another type become separate entries. For the first module the
						// previous entry is null.
						var previouslyTranslatedModule = MultiLevelModulesToWrite.LastOrDefault();
						if (SafetyModuleBase.CompareType(module, previouslyTranslatedModule))
						{
							previouslyTranslatedModule.AddLevel(module);
						}
						else
						{
							MultiLevelModulesToWrite.Add(module);
						}

						safetyModuleDevice.Add(SafetyModuleShortInfo.CreateFromModule(module, i));
						modulesToWrite.Add(module);
					}
					else
					{
						// On a mismatch the slot is logged and left out of every list, including
						// SafetyInfos.
						Reporter.LogError($"Safety modules list error encountered. Index {i}. Module in list {cellData}, Module in data {moduleData}");
					}
				}
			}

			// Modules are translated only after the complete list exists, because each module that
			// uses the safety list gets its own copy of it before its Translate runs.
			SafetyInfos = safetyModuleDevice.ToArray();
			foreach (var safetyModule in modulesToWrite)
			{
				if (safetyModule is IUsesSafetyList safetyList)
				{
					safetyList.SafetyInfos = SafetyInfos.ToArray();
				}

				safetyModule.Translate(safetyModule.Basis);
			}

			// Recorder triggers get the list without the Empty placeholder at index 0.
			foreach (var trigger in Recorders.SelectMany(r => r.Triggers))
			{
				if (trigger is IUsesSafetyList safetyList)
				{
					safetyList.SafetyInfos = SafetyInfos.Skip(1).ToArray();
				}
			}

			// Only the grouped list is kept. The flat list served just to translate each level.
			SafetyModules = new SafeObservableCollection<SafetyModuleBase>(MultiLevelModulesToWrite);

			var automationsToWrite = new List<SafetyModuleBase>(6);

			// There are six automation slots of six half-pages each, with the identifier at byte
			// 3. Both 0 and 0xFFFF mean an empty slot.
			for (int i = 0; i < NUMBER_OF_AUTOMATIONS; i++)
			{
				ushort moduleData = Translator.ToUInt16(raw[AUTOMATIONS_CONFIG_HALFPAGE + 6 * i], 3);
				if (moduleData > 0 && moduleData < 0xFFFF)
				{
					var module = SafetyModuleFactory.Create(moduleData);
					module.Basis = (raw.Skip(AUTOMATIONS_CONFIG_HALFPAGE + 6 * i).Take(6).ToList());
					if (module is IUsesSafetyList safetyList)
					{
						safetyList.SafetyInfos = this.SafetyInfos;
					}
					module.Translate(module.Basis);
					automationsToWrite.Add(module);
				}
			}
			Automations = new SafeObservableCollection<SafetyModuleBase>(automationsToWrite);

			// The threshold comes from BitUtils.TakeBits(props, 0, 3), overflow signalization is
			// implied by a nonzero threshold, and bit 7 is BlockWriting.
			ushort recordingProps = Translator.ToUInt16(raw[RECORDINGS_CONFIG_HALFPAGE], 1);
			RecordingsFillThreshold = (ushort)BitUtils.TakeBits(recordingProps, 0, 3);
			UseOverflowSignalization = RecordingsFillThreshold > 0;
			BlockWriting = BitUtils.IsBitSet(recordingProps, 7);
			// Each recorder owns 15 half-pages from RECORDINGS_CONFIG_HALFPAGE + 1. In its
			// properties word at byte 1, bits 8 to 11 select safety trigger kinds, bit 12 the
			// standard trigger, bit 13 the event trigger, bit 14 dynamic mode and bit 15 the
			// variant. ForeRun is at byte 3 and Step at byte 5.
			for (int i = 0; i < Recorders.Length; i++)
			{
				int currentIndex = RECORDINGS_CONFIG_HALFPAGE + 1 + i * FULL_LABEL_LINES_LENGTH;
				ushort recorderProps = Translator.ToUInt16(raw[currentIndex], 1);
				Recorders[i].IsDynamic = ((recorderProps >> 14) & 0b_1) > 0;
				Recorders[i].Variant = (RECORDER_TYPE)(((recorderProps >> 15) & 0b_1) > 0 ? 1 : 0);
				Recorders[i].ForeRun = Translator.ToUInt16(raw[currentIndex], 3);
				Recorders[i].Step = Translator.ToUInt16(raw[currentIndex], 5);

				UInt64 turnOffMask = 0;
				UInt64 signalizationMask = 0;
				UInt64 tripMask = 0;
				UInt64 excitementMask = 0;
				UInt64 userDefinedMask = 0;
				UInt64 userDefinedEventMask = 0;

				// Positions 0, 1 and 2 of Triggers are read as the safety, standard and event
				// containers. A different type at a position makes its cast null.
				var safetyTrigger = Recorders[i].Triggers[0] as SafetyTriggersContainer;
				var standardTrigger = Recorders[i].Triggers[1] as StandardTriggersContainer;
				var eventTrigger = Recorders[i].Triggers[2] as SignalsTriggerContainer;

				safetyTrigger.UseTurnOffs = BitUtils.IsBitSet(recorderProps, 8);
				safetyTrigger.UseSignalization = BitUtils.IsBitSet(recorderProps, 9);
				safetyTrigger.UseTrips = BitUtils.IsBitSet(recorderProps, 10);
				safetyTrigger.UseExcitements = BitUtils.IsBitSet(recorderProps, 11);
				standardTrigger.Enabled = BitUtils.IsBitSet(recorderProps, 12);
				eventTrigger.Enabled = BitUtils.IsBitSet(recorderProps, 13);

				// Six big-endian 64-bit masks follow: turn-off at byte 9 of the first half-page,
				// then two per half-page at bytes 1 and 9. Bit n of a mask belongs to the entry
				// whose Index is n.
				turnOffMask = Translator.ToUInt64(raw[currentIndex], 9, Endianness.BigEndian);
				signalizationMask = Translator.ToUInt64(raw[currentIndex + 1], 1, Endianness.BigEndian);
				tripMask = Translator.ToUInt64(raw[currentIndex + 1], 9, Endianness.BigEndian);
				excitementMask = Translator.ToUInt64(raw[currentIndex + 2], 1, Endianness.BigEndian);
				userDefinedMask = Translator.ToUInt64(raw[currentIndex + 2], 9, Endianness.BigEndian);
				userDefinedEventMask = Translator.ToUInt64(raw[currentIndex + 3], 1, Endianness.BigEndian);

				foreach (var mask in safetyTrigger.SafetyMasks)
				{
					mask.ExcitementEnabled.Prop = BitUtils.IsBitSet(excitementMask, mask.Index);
					mask.SignalizationEnabled.Prop = BitUtils.IsBitSet(signalizationMask, mask.Index);
					mask.TripEnabled.Prop = BitUtils.IsBitSet(tripMask, mask.Index);
					mask.TurnOffEnabled.Prop = BitUtils.IsBitSet(turnOffMask, mask.Index);
				}

				foreach (var mask in standardTrigger.Masks)
				{
					mask.Enabled.Prop = BitUtils.IsBitSet(userDefinedMask, mask.Mask.Index);
				}

				foreach (var mask in eventTrigger.Masks)
				{
					mask.Enabled.Prop = BitUtils.IsBitSet(userDefinedEventMask, mask.Mask.Index);
				}
			}

			// Each RS485 port decodes one half-page. The Ethernet port gets the payloads of 11
			// half-pages joined into 176 bytes.
			CommPorts[1].Translate(raw[RS485_CONFIG_HALFPAGE + 0]);
			CommPorts[2].Translate(raw[RS485_CONFIG_HALFPAGE + 1]);
			CommPorts[3].Translate(raw[RS485_CONFIG_HALFPAGE + 2]);
			CommPorts[4].Translate(raw[RS485_CONFIG_HALFPAGE + 3]);
			byte[] outBuffer = raw.Skip(ETHERNET_CONFIG_HALFPAGE).Take(11).SelectMany(x => x.Skip(1).Take(NUMBER_OF_LEDS)).ToArray();
			CommPorts[0].Translate(outBuffer);
		}

		public override List<byte[]> Translate()
		{
			// Writing starts from a deep copy of Basis, so raw data read earlier is not changed
			// and bytes this method never sets keep their read values. Basis must therefore hold
			// the full half-page list.
			var result = Cloner.DeepClone(Basis);

			EmbeddedIO.Inputs.Indexed((track, i) =>
			{
				Translator.InsertUInt16(track.FilitrationExcitementTime, result[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 1);
				Translator.InsertUInt16(track.FilitrationVanishTime, result[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 3);
				Translator.InsertUInt16(Convert.ToUInt16(track.ExcitementThreshold | ((track.InputVoltage ? 1 : 0) << 15)), result[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 5);
				Translator.InsertUInt16(track.VanishThreshold, result[EMBEDDED_IO_INPUTS_CONFIG_HALFPAGE + i], 7);
			});

			var levelImpulseTracks = EmbeddedIO.Outputs.OfType<LevelImpulseSOLVATIXTrack>().ToArray();
			levelImpulseTracks.Indexed((track, i) =>
			{
				// Level-impulse delays are always written as zero. The maximum equals the minimum
				// in impulse mode and is 0 under level control; for example, a minimum of 200
				// gives 200 and 200, or 200 and 0. Level control with a minimum of 0 writes 0 and
				// 0, which reads back as impulse mode.
				Translator.InsertUInt16(0x0000, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 1);
				Translator.InsertUInt16(0x0000, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 3);
				ushort max = track.UseLevelControl ? (ushort)0x0000 : track.MinimumExcitementTime;
				Translator.InsertUInt16(track.MinimumExcitementTime, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 5);
				Translator.InsertUInt16(max, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i], 7);
			});

			EmbeddedIO.Outputs.Except(levelImpulseTracks).Indexed((track, i) =>
			{
				Translator.InsertUInt16(track.ExcitementDelay, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 1);
				Translator.InsertUInt16(track.VanishDelay, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 3);
				Translator.InsertUInt16(track.MinimumExcitementTime, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 5);
				Translator.InsertUInt16(track.MaximumExcitementTime, result[EMBEDDED_IO_OUTPUTS_CONFIG_HALFPAGE + i + levelImpulseTracks.Length], 7);
			});

			// RS485 ports replace their whole half-pages. The Ethernet data is cut into 16-byte
			// lines, each copied into the payload of consecutive half-pages from
			// ETHERNET_CONFIG_HALFPAGE.
			result[RS485_CONFIG_HALFPAGE] = CommPorts[1].Translate();
			result[RS485_CONFIG_HALFPAGE + 1] = CommPorts[2].Translate();
			result[RS485_CONFIG_HALFPAGE + 2] = CommPorts[3].Translate();
			result[RS485_CONFIG_HALFPAGE + 3] = CommPorts[4].Translate();
			CommPorts[0].Translate().Split(NUMBER_OF_LEDS).Indexed((dataLine, index) =>
			{
				Array.Copy(dataLine, 0, result[ETHERNET_CONFIG_HALFPAGE + index], 1, NUMBER_OF_LEDS);
			});

			// The same word numbering as in Translate(raw): word w goes to half-page w / 8, byte 1
			// + 2(w % 8).
			Translator.InsertUInt16((ushort)FieldParameters.Execution, result[FIELD_PARAMETERS_HALFPAGE], 1);
			for (int i = 0; i < FieldParameters.HardwareConfiguration[0].Identificators.Length; i++)
			{
				Translator.InsertUInt16(FieldParameters.HardwareConfiguration[0].Identificators[i], result[FIELD_PARAMETERS_HALFPAGE], 3 + 2 * i);
			}
			for (int i = 0; i < FieldParameters.HardwareConfiguration[1].Identificators.Length; i++)
			{
				Translator.InsertUInt16(FieldParameters.HardwareConfiguration[1].Identificators[i], result[FIELD_PARAMETERS_HALFPAGE + (i + 4) / 8], 1 + ((i + 4) % 8) * 2);
			}
			for (int i = 0; i < FieldParameters.HardwareConfiguration[2].Identificators.Length; i++)
			{
				Translator.InsertUInt16(FieldParameters.HardwareConfiguration[2].Identificators[i], result[FIELD_PARAMETERS_HALFPAGE + (i + NUMBER_OF_USERS) / 8], 1 + ((i + 12) % 8) * 2);
			}

			Translator.InsertUInt16((ushort)FieldParameters.SolidLogicKey, result[FIELD_PARAMETERS_HALFPAGE + 2], 9);
			Translator.InsertUInt16((ushort)FieldParameters.SchematicKey, result[FIELD_PARAMETERS_HALFPAGE + 2], 11);
			result[FIELD_PARAMETERS_HALFPAGE + 2][14] = (byte)FieldParameters.PrimarySet;
			result[FIELD_PARAMETERS_HALFPAGE + 2][13] = (byte)FieldParameters.BackupSet;
			// A read-modify-write, so bits beyond the number of Timers flags keep their values
			// from Basis.
			ushort savedSettings = Translator.ToUInt16(result[FIELD_PARAMETERS_HALFPAGE + 2], 15);
			for (int i = 0; i < Timers.Flags.Length; i++)
			{
				BitUtils.ToggleBit(ref savedSettings, i, Timers.Flags[i].Prop);
			}
			Translator.InsertUInt16(savedSettings, result[FIELD_PARAMETERS_HALFPAGE + 2], 15);

			for (int i = 0; i < Alarms.Length; i++)
			{
				// The flags word is modified in place, so bits 8 to 14, which are not modelled,
				// keep their device values.
				ushort enabled = Translator.ToUInt16(result[ALARMS_CONFIG_HALFPAGE + 2 * i], 1);
				for (int j = 0; j < Alarms[i].On.WeekdaysEnabledBits.Length; j++)
				{
					BitUtils.ToggleBit(ref enabled, j, Alarms[i].On.WeekdaysEnabledBits[j]);
				}
				BitUtils.ToggleBit(ref enabled, 15, Alarms[i].On.Enabled);
				BitUtils.ToggleBit(ref enabled, 7, Alarms[i].On.WeekdaysEnabled);
				Translator.InsertUInt16(enabled, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 1);

				// Unused date parts are written as 0xFFFF, the marker Translate(raw) reads as
				// disabled.
				var value = Alarms[i].On.DatePartsEnabledBits[0] ? Alarms[i].On.DatePartsValues[0] : (ushort)0xFFFF;
				var value2 = Alarms[i].On.DatePartsEnabledBits[1] ? Alarms[i].On.DatePartsValues[1] : (ushort)0xFFFF;
				var value3 = Alarms[i].On.DatePartsEnabledBits[2] ? Alarms[i].On.DatePartsValues[2] : (ushort)0xFFFF;
				var value4 = Alarms[i].On.DatePartsEnabledBits[3] ? Alarms[i].On.DatePartsValues[3] : (ushort)0xFFFF;
				var value5 = Alarms[i].On.DatePartsEnabledBits[4] ? Alarms[i].On.DatePartsValues[4] : (ushort)0xFFFF;
				var value6 = Alarms[i].On.DatePartsEnabledBits[5] ? Alarms[i].On.DatePartsValues[5] : (ushort)0xFFFF;
				Translator.InsertUInt16(value, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 3);
				Translator.InsertUInt16(value2, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 5);
				Translator.InsertUInt16(value3, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 7);
				Translator.InsertUInt16(value4, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 9);
				Translator.InsertUInt16(value5, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 11);
				Translator.InsertUInt16(value6, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 13);

				enabled = Translator.ToUInt16(result[ALARMS_CONFIG_HALFPAGE + 2 * i], 15);
				for (int j = 0; j < Alarms[j].Off.WeekdaysEnabledBits.Length; j++)
				{
					BitUtils.ToggleBit(ref enabled, j, Alarms[i].Off.WeekdaysEnabledBits[j]);
				}
				BitUtils.ToggleBit(ref enabled, 15, Alarms[i].Off.Enabled);
				BitUtils.ToggleBit(ref enabled, 7, Alarms[i].Off.WeekdaysEnabled);
				Translator.InsertUInt16(enabled, result[ALARMS_CONFIG_HALFPAGE + 2 * i], 15);

				value = Alarms[i].Off.DatePartsEnabledBits[0] ? Alarms[i].Off.DatePartsValues[0] : (ushort)0xFFFF;
				value2 = Alarms[i].Off.DatePartsEnabledBits[1] ? Alarms[i].Off.DatePartsValues[1] : (ushort)0xFFFF;
				value3 = Alarms[i].Off.DatePartsEnabledBits[2] ? Alarms[i].Off.DatePartsValues[2] : (ushort)0xFFFF;
				value4 = Alarms[i].Off.DatePartsEnabledBits[3] ? Alarms[i].Off.DatePartsValues[3] : (ushort)0xFFFF;
				value5 = Alarms[i].Off.DatePartsEnabledBits[4] ? Alarms[i].Off.DatePartsValues[4] : (ushort)0xFFFF;
				value6 = Alarms[i].Off.DatePartsEnabledBits[5] ? Alarms[i].Off.DatePartsValues[5] : (ushort)0xFFFF;
				Translator.InsertUInt16(value, result[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 1);
				Translator.InsertUInt16(value2, result[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 3);
				Translator.InsertUInt16(value3, result[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 5);
				Translator.InsertUInt16(value4, result[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 7);
				Translator.InsertUInt16(value5, result[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 9);
				Translator.InsertUInt16(value6, result[ALARMS_CONFIG_HALFPAGE + 2 * i + 1], 11);
			}

			// Each name is written as only as many characters as fit in five bytes, leaving the
			// sixth byte zero. It is then pair-swapped and scattered over the same 108-byte stream
			// layout that Translate(raw) reads.
			for (int i = 0; i < ModulesNames.Length; i++)
			{
				byte[] buffer = new byte[BYTES_PER_MODULE_NAME];
				string name = ModulesNames[i].Prop ?? string.Empty;
				Encoding.UTF8.GetBytes(name, 0, StringUtils.CountCharactersFittingUtf8(name, BYTES_PER_MODULE_NAME - 1),
					buffer, 0);
				var output = ModbusUtils.ReverseByPairs(buffer);
				for (int j = i * BYTES_PER_MODULE_NAME; j < (i + 1) * BYTES_PER_MODULE_NAME; j++)
				{
					result[MODULES_NAMES_CONFIG_HALFPAGE + (j / NUMBER_OF_LEDS)][(j % NUMBER_OF_LEDS) + 1] = output[j % BYTES_PER_MODULE_NAME];
				}
			}

			for (int i = 0; i < UsersConfig.Length; i++)
			{
				int index = USERS_CONFIG_HALFPAGE + 4 * i;
				// A user with a name gets the pin (10000 when it does not parse), the level and
				// the name. The name is cut to 22 UTF-8 bytes and pair-swapped, then split as 12
				// bytes at offsets 5 to 16 and 10 bytes at offsets 1 to 10 of the next half-page.
				if (!String.IsNullOrWhiteSpace(UsersConfig[i].Name))
				{
					var pin = ushort.TryParse(UsersConfig[i].Pin, out ushort i1) ? i1 : (ushort)10000;
					Translator.InsertUInt16(pin, result[index], 1);
					Translator.InsertUInt16((ushort)UsersConfig[i].Level, result[index], 3);
					byte[] raw = new byte[22];
					var temp = Encoding.UTF8.GetBytes(UsersConfig[i].Name);
					Array.Copy(temp, raw, Math.Min(raw.Length, temp.Length));
					temp = ModbusUtils.ReverseByPairs(raw);
					Array.Copy(temp, 0, result[index], 5, NUMBER_OF_USERS);
					Array.Copy(temp, NUMBER_OF_USERS, result[index + 1], 1, 10);
				}
				else
				{
					// A blank name clears the whole payload of the user's first two half-pages,
					// including pin and level.
					Array.Clear(result[index], 1, NUMBER_OF_LEDS);
					Array.Clear(result[index + 1], 1, NUMBER_OF_LEDS);
				}
			}

			// The 240-byte buffer starts as zeros for the device label and is reused below for
			// event and signal labels.
			byte[] rawLabels = new byte[NUMBER_OF_LEDS * FULL_LABEL_LINES_LENGTH];
			string labelString = Header + LABEL_STRINGS_SEPARATOR + ConfigurationVersionDescription + LABEL_STRINGS_SEPARATOR;
			var headerBytes = Encoding.UTF8.GetBytes(labelString);
			Array.Copy(headerBytes, rawLabels, Math.Min(rawLabels.Length, headerBytes.Length));
			for (int i = 0; i < FULL_LABEL_LINES_LENGTH; i++)
			{
				Array.Copy(rawLabels, i * NUMBER_OF_LEDS, result[DEVICE_LABELS_HALFPAGE + i], 1, NUMBER_OF_LEDS);
			}

			// Only configurable tracks are written, into the same three-half-page slots that
			// Translate(raw) reads. The other slots keep their Basis bytes.
			for (int i = 0; i < EmbeddedIO.Inputs.Count; i++)
			{
				if (EmbeddedIO.Inputs[i].IsFunctionConfigurable)
				{
					var line1 = new byte[NUMBER_OF_LEDS];
					var line2 = new byte[NUMBER_OF_LEDS];
					StandardLabelTranslator.TranslateCopy(EmbeddedIO.Inputs[i].Header, NUMBER_OF_LEDS, new[] { line1, line2 });
					line1 = ModbusUtils.ReverseByPairs(line1);
					line2 = ModbusUtils.ReverseByPairs(line2);
					Array.Copy(line1, 0, result[INPUTS_LABELS_HALFPAGE + 3 * i], 1, NUMBER_OF_LEDS);
					Array.Copy(line2, 0, result[INPUTS_LABELS_HALFPAGE + 3 * i + 1], 1, NUMBER_OF_LEDS);
				}
			}

			for (int i = 0; i < EmbeddedIO.Outputs.Count; i++)
			{
				if (EmbeddedIO.Outputs[i].IsFunctionConfigurable)
				{
					var line1 = new byte[NUMBER_OF_LEDS];
					var line2 = new byte[NUMBER_OF_LEDS];
					StandardLabelTranslator.TranslateCopy(EmbeddedIO.Outputs[i].Header, NUMBER_OF_LEDS, new[] { line1, line2 });
					line1 = ModbusUtils.ReverseByPairs(line1);
					line2 = ModbusUtils.ReverseByPairs(line2);
					Array.Copy(line1, 0, result[OUTPUTS_LABELS_HALFPAGE + 3 * i], 1, NUMBER_OF_LEDS);
					Array.Copy(line2, 0, result[OUTPUTS_LABELS_HALFPAGE + 3 * i + 1], 1, NUMBER_OF_LEDS);
				}
			}

			for (int i = 0; i < NUMBER_OF_LEDS; i++)
			{
				var line1 = new byte[NUMBER_OF_LEDS];
				var line2 = new byte[NUMBER_OF_LEDS];
				StandardLabelTranslator.TranslateCopy(Leds[i].Header, NUMBER_OF_LEDS, new[] { line1, line2 });
				line1 = ModbusUtils.ReverseByPairs(line1);
				line2 = ModbusUtils.ReverseByPairs(line2);
				Array.Copy(line1, 0, result[LED_LABELS_HALFPAGE + 2 * i], 1, NUMBER_OF_LEDS);
				Array.Copy(line2, 0, result[LED_LABELS_HALFPAGE + 2 * i + 1], 1, NUMBER_OF_LEDS);
			}

			// Each event label is "name;description;" copied over the start of the shared buffer.
			// All 15 lines of the buffer are then written into the event's block.
			for (int i = 0; i < UserEventDefinitions.Length; i++)
			{
				labelString = UserEventDefinitions[i].Name + LABEL_STRINGS_SEPARATOR + UserEventDefinitions[i].Description + LABEL_STRINGS_SEPARATOR;
				var labelBytes = Encoding.UTF8.GetBytes(labelString);
				Array.Copy(labelBytes, rawLabels, Math.Min(rawLabels.Length, labelBytes.Length));
				for (int j = 0; j < FULL_LABEL_LINES_LENGTH; j++)
				{
					Array.Copy(rawLabels, j * NUMBER_OF_LEDS, result[CONFIGURABLE_EVENTS_LABELS_HALFPAGE + i * FULL_LABEL_LINES_LENGTH + j], 1, NUMBER_OF_LEDS);
				}
			}

			for (int i = 0; i < UserDefinedSignals.Length; i++)
			{
				labelString = UserDefinedSignals[i].Name + LABEL_STRINGS_SEPARATOR + UserDefinedSignals[i].Description + LABEL_STRINGS_SEPARATOR;
				// The encoded bytes are clamped to the 240-byte buffer. Bytes from an earlier,
				// longer label are not cleared, but the trailing ';' marks where the current one
				// ends.
				var labelBytes = Encoding.UTF8.GetBytes(labelString);
				Array.Copy(labelBytes, rawLabels, Math.Min(rawLabels.Length, labelBytes.Length));
				for (int j = 0; j < FULL_LABEL_LINES_LENGTH; j++)
				{
					Array.Copy(rawLabels, j * NUMBER_OF_LEDS, result[RECORDER_SIGNAL_LABELS_HALFPAGE + i * FULL_LABEL_LINES_LENGTH + j], 1, NUMBER_OF_LEDS);
				}
			}

			// Disabled timers are written as 0, which Translate(raw) reads back as disabled.
			for (int i = 0; i < Timers.MainDedicatedTimers.Length; i++)
			{
				int timerIndex = Timers.MainDedicatedTimers[i].Index;
				Translator.InsertUInt16(Timers.MainDedicatedTimers[i].Enabled ? Timers.MainDedicatedTimers[i].Value : (ushort)0,
					result[DEDICATED_TIMERS_CONFIG_HALFPAGE + timerIndex / 8], 1 + (timerIndex * 2) % 16);
			}
			for (int i = 0; i < Timers.AdditionalDedicatedTimers.Length; i++)
			{
				int timerIndex = Timers.AdditionalDedicatedTimers[i].Index;
				Translator.InsertUInt16(Timers.AdditionalDedicatedTimers[i].Enabled ? Timers.AdditionalDedicatedTimers[i].Value : (ushort)0,
					result[DEDICATED_TIMERS_CONFIG_HALFPAGE + timerIndex / 8], 1 + (timerIndex * 2) % 16);
			}

			for (int i = 0; i < Generators.Length; i++)
			{
				// An enabled generator writes its three words and leaves bytes 7 to 16 from Basis.
				// A disabled one has its whole payload cleared.
				if (Generators[i].Enabled)
				{
					Translator.InsertUInt16(Generators[i].Period, result[GENERATORS_CONFIG_HALFPAGE + i], 1);
					Translator.InsertUInt16(Generators[i].Offset, result[GENERATORS_CONFIG_HALFPAGE + i], 3);
					Translator.InsertUInt16(Generators[i].Fill, result[GENERATORS_CONFIG_HALFPAGE + i], 5);
				}
				else
				{
					Array.Clear(result[GENERATORS_CONFIG_HALFPAGE + i], 1, NUMBER_OF_LEDS);
				}
			}

			// The first two characters of the language enum name are written as ASCII at bytes 1
			// to 2. This requires the name to have at least two characters.
			Encoding.ASCII.GetBytes(Localization.Language.ToString(), 0, 2, result[LOCALIZATION_CONFIG_HALFPAGE], 1);
			Translator.InsertInt16((short)((short)Localization.Zone - NUMBER_OF_USERS), result[LOCALIZATION_CONFIG_HALFPAGE], 3);
			Translator.InsertUInt16(Localization.DeviceCommunicationAddress, result[LOCALIZATION_CONFIG_HALFPAGE], 5);
			result[LOCALIZATION_CONFIG_HALFPAGE][7] = Localization.TimeSynchronizationCommModule;
			result[LOCALIZATION_CONFIG_HALFPAGE][8] = Localization.TimeSynchronizationCommPort;
			Translator.InsertUInt16(Localization.TimeSynchronizationEthernetPort, result[LOCALIZATION_CONFIG_HALFPAGE], 9);
			// The serial number is parsed back from hex. If it does not parse, bytes 13 to 16 keep
			// their values from Basis.
			if (uint.TryParse(SerialNumber, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out uint serialValue))
			{
				Translator.InsertUInt32(serialValue, result[LOCALIZATION_CONFIG_HALFPAGE], 13, Endianness.BigEndian);
			}

			result[FIELD_PARAMETERS_HALFPAGE + 3][1] = FieldParameters.AdditionalBindings[0].Module;
			result[FIELD_PARAMETERS_HALFPAGE + 3][2] = FieldParameters.AdditionalBindings[0].Track;

			result[FIELD_PARAMETERS_HALFPAGE + 3][5] = FieldParameters.AdditionalBindings[1].Module;
			result[FIELD_PARAMETERS_HALFPAGE + 3][6] = FieldParameters.AdditionalBindings[1].Track;

			result[FIELD_PARAMETERS_HALFPAGE + 11][1] = FieldParameters.AdditionalBindings[2].Module;
			result[FIELD_PARAMETERS_HALFPAGE + 11][2] = FieldParameters.AdditionalBindings[2].Track;

			result[FIELD_PARAMETERS_HALFPAGE + 11][3] = FieldParameters.AdditionalBindings[3].Module;
			result[FIELD_PARAMETERS_HALFPAGE + 11][4] = FieldParameters.AdditionalBindings[3].Track;

			result[FIELD_PARAMETERS_HALFPAGE + 11][5] = FieldParameters.AdditionalBindings[4].Module;
			result[FIELD_PARAMETERS_HALFPAGE + 11][6] = FieldParameters.AdditionalBindings[4].Track;

			result[FIELD_PARAMETERS_HALFPAGE + 3][3] = FieldParameters.AdditionalBindings[5].Module;
			result[FIELD_PARAMETERS_HALFPAGE + 3][4] = FieldParameters.AdditionalBindings[5].Track;

			result[FIELD_PARAMETERS_HALFPAGE + 3][7] = FieldParameters.AdditionalBindings[6].Module;
			result[FIELD_PARAMETERS_HALFPAGE + 3][8] = FieldParameters.AdditionalBindings[6].Track;


			// Negations are rebuilt from zero. Placement follows the same rule, with the same
			// binding-22 exception, as Translate(raw).
			uint confirmationsNegations = 0;
			FieldParameters.Confirmations.Indexed((binding, i) =>
			{
				int index = FIELD_PARAMETERS_HALFPAGE + 3 + (i * 2 + 13) / 16;
				int bitIndex = (i * 2 + 13) % 16;
				if (i == 22)
				{
					index++;
					bitIndex = 1;
				}
				result[index][bitIndex] = binding.Module;
				result[index][bitIndex + 1] = binding.Track;
				BitUtils.ToggleBit(ref confirmationsNegations, i, binding.Negation);
			});
			Translator.InsertUInt32(confirmationsNegations, result[FIELD_PARAMETERS_HALFPAGE + 3], 9, Endianness.LittleEndian);
			uint controlNegations = 0;
			FieldParameters.Control.Indexed((binding, i) =>
			{
				// Same placement as when reading, including the two-byte shift of binding 22.
				int index = FIELD_PARAMETERS_HALFPAGE + 7 + (i * 2 + 9) / 16;
				int bitIndex = (i * 2 + 9) % 16;
				if (i == 22)
				{
					bitIndex += 2;
				}
				result[index][bitIndex + 1] = binding.Track;
				result[index][bitIndex] = binding.Module;
				BitUtils.ToggleBit(ref controlNegations, i, binding.Negation);
			});
			Translator.InsertUInt32(controlNegations, result[FIELD_PARAMETERS_HALFPAGE + 6], 13, Endianness.LittleEndian);

			Translator.InsertUInt16((ushort)AnalogParameters.Frequency, result[ANALOG_PARAMETERS_HALFPAGE], 1);

			ushort checkFlags = Translator.ToUInt16(result[ANALOG_PARAMETERS_HALFPAGE], 3);
			BitUtils.ToggleBit(ref checkFlags, 6, AnalogParameters.CheckDeviceWorkSpan);
			BitUtils.ToggleBit(ref checkFlags, 7, AnalogParameters.CheckPKWCounter);
			BitUtils.ToggleBit(ref checkFlags, 14, AnalogParameters.CheckSpanWithoutConnectorOperations);
			BitUtils.ToggleBit(ref checkFlags, 15, AnalogParameters.CheckOnOffOperationsCounters);
			Translator.InsertUInt16(checkFlags, result[ANALOG_PARAMETERS_HALFPAGE], 3);
			Translator.InsertFloat(AnalogParameters.BaseCurrent, result[ANALOG_PARAMETERS_HALFPAGE + 9], 9);
			Translator.InsertFloat(AnalogParameters.CharacteristicAngle, result[ANALOG_PARAMETERS_HALFPAGE + 9], 13);
			Translator.InsertFloat(AnalogParameters.BlockadeMagnetCurrent, result[ANALOG_PARAMETERS_HALFPAGE + 10], 1);
			Translator.InsertFloat(AnalogParameters.BLKBlockadeVoltage, result[ANALOG_PARAMETERS_HALFPAGE + 10], 5);
			Translator.InsertFloat(AnalogParameters.PKWCounterThreshold, result[ANALOG_PARAMETERS_HALFPAGE + 10], 9);
			Translator.InsertFloat(AnalogParameters.DeviceWorkSpanThreshold, result[ANALOG_PARAMETERS_HALFPAGE + 10], 13);
			Translator.InsertFloat(AnalogParameters.OnOffOperationsCounterThreshold, result[ANALOG_PARAMETERS_HALFPAGE + 11], 1);
			Translator.InsertFloat(AnalogParameters.SpanWithoutConnectorOperationsThreshold, result[ANALOG_PARAMETERS_HALFPAGE + 11], 5);

			// Levels are placed back into the 64 device slots by PositionSafetyModules. A null
			// SafetyInfos is treated as an empty device list.
			var modulesToWrite = SafetyModules.ToArray();
			var modulesInDevice = SafetyInfos?.ToArray() ?? Array.Empty<SafetyModuleShortInfo>();
			var modulesSorted = PositionSafetyModules(modulesToWrite, modulesInDevice);

			// All 64 slots are rewritten. Empty ones get a fresh basis with identifier 0, and each
			// slot's first half-page gets 11 at byte 1, the identifier at byte 3 and the 1-based
			// slot number at byte 5.
			for (int i = 1; i <= 64; i++)
			{
				bool exists = modulesSorted[i - 1] != null;
				var moduleDataGroup = exists ? modulesSorted[i - 1].Translate() : SafetyModuleBase.CreateNewBasis();
				ushort moduleId = exists ? modulesSorted[i - 1].FunctionIdentificator : (ushort)0;
				Translator.InsertUInt16(11, moduleDataGroup[0], 1);
				Translator.InsertUInt16(moduleId, moduleDataGroup[0], 3);
				Translator.InsertUInt16((ushort)i, moduleDataGroup[0], 5);
				for (int j = 0; j < moduleDataGroup.Count; j++)
				{
					result[SAFETY_CONFIG_HALFPAGE + 6 * (i - 1) + j] = moduleDataGroup[j];
				}
			}

			// Automations are packed into the first slots in collection order. Slots beyond
			// Automations.Count get a fresh basis with identifier 0.
			for (ushort i = 1; i <= NUMBER_OF_AUTOMATIONS; i++)
			{
				bool exists = i <= Automations.Count;
				var moduleDataGroup = exists ? Automations[i - 1].Translate() : SafetyModuleBase.CreateNewBasis();
				ushort moduleId = exists ? Automations[i - 1].FunctionIdentificator : (ushort)0;
				Translator.InsertUInt16(11, moduleDataGroup[0], 1);
				Translator.InsertUInt16(moduleId, moduleDataGroup[0], 3);
				Translator.InsertUInt16(i, moduleDataGroup[0], 5);
				for (int j = 0; j < moduleDataGroup.Count; j++)
				{
					result[AUTOMATIONS_CONFIG_HALFPAGE + 6 * (i - 1) + j] = moduleDataGroup[j];
				}
			}

			ushort recordingProps = Translator.ToUInt16(result[RECORDINGS_CONFIG_HALFPAGE], 1);
			// The threshold is written only while overflow signalization is on, otherwise 0. This
			// matches Translate(raw) deriving the flag from a nonzero threshold.
			ushort fillVal = (ushort)(UseOverflowSignalization ? this.RecordingsFillThreshold : 0);
			BitUtils.CopyBits(ref recordingProps, fillVal, 0, 3);

			BitUtils.ToggleBit(ref recordingProps, 7, BlockWriting);
			Translator.InsertUInt16(recordingProps, result[RECORDINGS_CONFIG_HALFPAGE], 1);

			for (int i = 0; i < Recorders.Length; i++)
			{
				int currentIndex = RECORDINGS_CONFIG_HALFPAGE + 1 + i * FULL_LABEL_LINES_LENGTH;
				ushort recorderProps = Translator.ToUInt16(result[currentIndex], 1);
				BitUtils.ToggleBit(ref recorderProps, 14, Recorders[i].IsDynamic);
				BitUtils.ToggleBit(ref recorderProps, 15, Recorders[i].Variant > 0);
				// Bits 8 + j are first set from each trigger's Enabled flag, then bits 8 to 13 are
				// overwritten below from the specific flags, so those later values are what is
				// stored.
				for (int j = 0; j < Recorders[i].Triggers.Length; j++)
				{
					BitUtils.ToggleBit(ref recorderProps, 8 + j, Recorders[i].Triggers[j].Enabled);
				}
				// Masks are rebuilt from zero, with bit Index set from each entry.
				UInt64 turnOffMask = 0;
				UInt64 signalizationMask = 0;
				UInt64 tripMask = 0;
				UInt64 excitementMask = 0;
				UInt64 userDefinedMask = 0;
				UInt64 userDefinedEventMask = 0;

				var safetyTrigger = Recorders[i].Triggers[0] as SafetyTriggersContainer;
				var standardTrigger = Recorders[i].Triggers[1] as StandardTriggersContainer;
				var eventTrigger = Recorders[i].Triggers[2] as SignalsTriggerContainer;

				BitUtils.ToggleBit(ref recorderProps, 8, safetyTrigger.UseTurnOffs);
				BitUtils.ToggleBit(ref recorderProps, 9, safetyTrigger.UseSignalization);
				BitUtils.ToggleBit(ref recorderProps, 10, safetyTrigger.UseTrips);
				BitUtils.ToggleBit(ref recorderProps, 11, safetyTrigger.UseExcitements);
				BitUtils.ToggleBit(ref recorderProps, 12, standardTrigger.Enabled);
				BitUtils.ToggleBit(ref recorderProps, 13, eventTrigger.Enabled);
				Translator.InsertUInt16(recorderProps, result[currentIndex], 1);
				Translator.InsertUInt16(Recorders[i].ForeRun, result[currentIndex], 3);
				Translator.InsertUInt16(Recorders[i].Step, result[currentIndex], 5);

				foreach (var safetyMask in safetyTrigger.SafetyMasks)
				{
					BitUtils.ToggleBit(ref excitementMask, safetyMask.Index, safetyMask.ExcitementEnabled.Prop);
					BitUtils.ToggleBit(ref signalizationMask, safetyMask.Index, safetyMask.SignalizationEnabled.Prop);
					BitUtils.ToggleBit(ref tripMask, safetyMask.Index, safetyMask.TripEnabled.Prop);
					BitUtils.ToggleBit(ref turnOffMask, safetyMask.Index, safetyMask.TurnOffEnabled.Prop);
				}

				foreach (var mask in standardTrigger.Masks)
				{
					BitUtils.ToggleBit(ref userDefinedMask, mask.Mask.Index, mask.Enabled.Prop);
				}

				foreach (var mask in eventTrigger.Masks)
				{
					BitUtils.ToggleBit(ref userDefinedEventMask, mask.Mask.Index, mask.Enabled.Prop);
				}

				Translator.InsertUInt64(turnOffMask, result[currentIndex], 9, Endianness.BigEndian);
				Translator.InsertUInt64(signalizationMask, result[currentIndex + 1], 1, Endianness.BigEndian);
				Translator.InsertUInt64(tripMask, result[currentIndex + 1], 9, Endianness.BigEndian);
				Translator.InsertUInt64(excitementMask, result[currentIndex + 2], 1, Endianness.BigEndian);
				Translator.InsertUInt64(userDefinedMask, result[currentIndex + 2], 9, Endianness.BigEndian);
				Translator.InsertUInt64(userDefinedEventMask, result[currentIndex + 3], 1, Endianness.BigEndian);
			}
		
			return result;
		}

		/// <summary>
		/// Assigns each safety level to one of 64 device slots, keeping the slots it had on the
		/// device where possible. The result array is indexed by slot minus one, and null marks an
		/// empty slot.
		/// </summary>
		private SafetyModuleBase[] PositionSafetyModules(SafetyModuleBase[] modulesToWrite, SafetyModuleShortInfo[] modulesInDevice)
		{
			SafetyModuleShortInfo[] originalList = new SafetyModuleShortInfo[64];
			// Device entries are placed at Index minus one. The Empty placeholder, with index 0,
			// is skipped.
			modulesInDevice.Where(module => module.Index > 0).ForEach(module => originalList[module.Index - 1] = module);
			var searchableList = new List<SafetyModuleShortInfo>(originalList);
			var result = new SafetyModuleBase[64];
			var newLevels = new List<SafetyModuleBase>();
			// Levels are taken in module order. Each level takes the first unclaimed slot whose
			// device identifier matches, and that slot is then cleared in searchableList, so a
			// second level of the same function takes the next matching slot.
			foreach (var module in modulesToWrite.SelectMany(x => x.EnumerateLevels()))
			{
				int index = searchableList.FindIndex(info => info != null && info.Identificator == module.FunctionIdentificator);
				if (index >= 0)
				{
					result[index] = module;
					searchableList[index] = null;
					continue;
				}

				newLevels.Add(module);
			}

			// Levels without a device slot are placed only after every other level has taken its
			// old slot back, so a new level never takes a slot that a later module still owns.
			foreach (var module in newLevels)
			{
				// A new level searches forward for a free slot, starting at the last slot already
				// holding its function, or at slot 0 when none does (the -1 is clamped). For
				// example, with device slots A, B and two A levels, the second A level starts at 0
				// and lands in index 2.
				int lastIndex = result.ToList().FindLastIndex(info => info != null && info.FunctionIdentificator == module.FunctionIdentificator);
				lastIndex = MathUtils.LimitToRange(lastIndex, 0, 64);
				int resultIndex = Array.FindIndex(result, lastIndex, x => x == null);
				// When no free slot remains, the level is logged and dropped from the output.
				if (resultIndex < 0)
				{
					Reporter.LogError($"Did not find empty space to insert safety module {module.FunctionIdentificator} level {module.Level}.");
					continue;
				}
				result[resultIndex] = module;
			}
			return result;
		}

		/// <summary>
		/// Inputs come first, then outputs, each in collection order.
		/// </summary>
		public List<TrackBase> GetTracks() => EmbeddedIO.Inputs.Cast<TrackBase>()
			.Concat(EmbeddedIO.Outputs.Cast<TrackBase>())
			.ToList();

		public override void AddChild(ConfigurationObject child)
		{
			// Children are marked as Modbus devices after the base class adds them.
			base.AddChild(child);
			child.IsModbusDevice = true;
		}
	}
}
