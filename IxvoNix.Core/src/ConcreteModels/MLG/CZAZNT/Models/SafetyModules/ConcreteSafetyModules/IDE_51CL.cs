using Common.Library;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
	/// <summary>
	/// Definicja bloku PoSN-u inżynierskiego IDE/51CL klasy polej
	/// </summary>
	public class IDE_51CL : SafetyModuleBase
	{
		#region Properties

		/// <summary>
		/// Rodzaj kryterium zadziałania
		/// </summary>
		private ushort criterium;
		public ushort Criterium
		{
			get
			{
				return this.criterium;
			}
			set
			{
				this.SetProperty<ushort>(ref this.criterium, value, "Criterium");
			}
		}

		/// <summary>
		/// Mnożnik prądu rozruchowego
		/// </summary>
		private float startingCurrentMultiplier;
		public float StartingCurrentMultiplier
		{
			get
			{
				return this.startingCurrentMultiplier;
			}
			set
			{
				this.SetProperty<float>(ref this.startingCurrentMultiplier, value, "StartingCurrentMultiplier");
			}
		}

		/// <summary>
		/// Stromość prądu rozruchowego
		/// </summary>
		private float startingCurrentSlope;
		public float StartingCurrentSlope
		{
			get
			{
				return this.startingCurrentSlope;
			}
			set
			{
				this.SetProperty<float>(ref this.startingCurrentSlope, value, "StartingCurrentSlope");
			}
		}

		/// <summary>
		/// Czas podwyższonej wartości nastawczej dla mnożnika prądu rozruchowego [s]
		/// </summary>
		private float elevatedValueDurationSeconds;
		public float ElevatedValueDurationSeconds
		{
			get
			{
				return this.elevatedValueDurationSeconds;
			}
			set
			{
				this.SetProperty<float>(ref this.elevatedValueDurationSeconds, value, "ElevatedValueDurationSeconds");
			}
		}

		/// <summary>
		/// Czas podwyższonej wartości nastawczej dla stromości prądu rozruchowego [min]
		/// </summary>
		private int elevatedValueDurationMinutes;
		public int ElevatedValueDurationMinutes
		{
			get
			{
				return this.elevatedValueDurationMinutes;
			}
			set
			{
				this.SetProperty<int>(ref this.elevatedValueDurationMinutes, value, "ElevatedValueDurationMinutes");
			}
		}

		/// <summary>
		/// Czas ponownego pobudzenia funkcji [min]
		/// </summary>
		private int functionExcitementDuration;
		public int FunctionExcitementDuration
		{
			get
			{
				return this.functionExcitementDuration;
			}
			set
			{
				this.SetProperty<int>(ref this.functionExcitementDuration, value, "FunctionExcitementDuration");
			}
		}

		/// <summary>
		/// Obniżona wartość prądu odniesienia dla detektora zaniku [%Inom]
		/// </summary>
		private float currentVanishDetectionThereshold;
		public float CurrentVanishDetectionThereshold
		{
			get
			{
				return this.currentVanishDetectionThereshold;
			}
			set
			{
				this.SetProperty<float>(ref this.currentVanishDetectionThereshold, value, "CurrentVanishDetectionThereshold");
			}
		}

		/// <summary>
		/// Obniżona wartość prądu odniesienia dla detektora pobudzenia [%Inom]
		/// </summary>
		private float currentDetectionThereshold;
		public float CurrentDetectionThereshold
		{
			get
			{
				return this.currentDetectionThereshold;
			}
			set
			{
				this.SetProperty<float>(ref this.currentDetectionThereshold, value, "CurrentDetectionThereshold");
			}
		}

		/// <summary>
		/// Obniżona wartość napięcia odniesienia dla detektora zaniku [%Unom]
		/// </summary>
		private float voltageVanishDetectionThereshold;
		public float VoltageVanishDetectionThereshold
		{
			get
			{
				return this.voltageVanishDetectionThereshold;
			}
			set
			{
				this.SetProperty<float>(ref this.voltageVanishDetectionThereshold, value, "VoltageVanishDetectionThereshold");
			}
		}

		/// <summary>
		/// Obniżona wartość napięcia odniesienia dla detektora pobudzenia [%Unom]
		/// </summary>
		private float voltageDetectionThereshold;
		public float VoltageDetectionThereshold
		{
			get
			{
				return this.voltageDetectionThereshold;
			}
			set
			{
				this.SetProperty<float>(ref this.voltageDetectionThereshold, value, "VoltageDetectionThereshold");
			}
		}

		/// <summary>
		/// Definicja wejścia funkcji:
		/// wyjście sygnalizujące pobudzenie
		/// wyjście sygnalizujące zanik
		/// </summary>
		private InputOutputBinding functionTriggerInput;
		public InputOutputBinding FunctionTriggerInput
		{
			get
			{
				return this.functionTriggerInput;
			}
			set
			{
				this.SetProperty<InputOutputBinding>(ref this.functionTriggerInput, value, "FunctionTriggerInput");
			}
		}

		#endregion

		#region Constructor
		/// <summary>
		/// Konstruktor
		/// </summary>
		public IDE_51CL() : base()
		{
			// Read back from the record by Translate(raw) and written into every record
			// Translate() produces, so the value set here only holds until a record is loaded.
			this.FunctionIdentificator = 0x0d; //decimal 13
			// Created here because both Translate methods read and write its Module and Track
			// without a null check.
			this.FunctionTriggerInput = new InputOutputBinding("Wejście pobudzenia funkcji");
		}
		#endregion

		#region Methods
		/// <summary>
		/// Przemapowuje listę surowych danych z oprogramowania dedykowanego producenta na właściwości klasy
		/// <para>List <byte[]> raw:
		/// <para>index 0: definicja zestawu LAN</para>
		/// <para>index 2: wartość współczynnika pobudzenia oraz wybrane tryby pracy zabezpieczeń</para>
		/// <para>index 3: wartości czasów operacyjnych</para>
		/// <para>index 4: obniżone wartości prądów i napięć oraz wykorzystywane w zabezpieczeniu pętle prądowe i napięciowe</para>
		/// </summary>
		/// <param name="raw"></param>
		public override void Translate(List<byte[]> raw)
		{
			// The base class handles the raw list first; the fields below then overwrite the
			// identifiers with the values stored in record 0.
			base.Translate(raw);

			// Record 0 holds big-endian integers at odd offsets, and records 2 to 4 hold the
			// floats; the byte order has to match the record it is read from.
			this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
			this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
			this.FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);
			// The record stores the criterion as 1-based and the property as 0-based; the result
			// is clamped to 0..64, so a stored 0 becomes 0 rather than wrapping, and a stored 70
			// becomes 64.
			this.Criterium = Convert.ToUInt16(MathUtils.LimitToRange(Translator.ToUInt16(raw[0], 9, Endianness.BigEndian) - 1, 0, 64));

			this.StartingCurrentMultiplier = Translator.ToFloat(raw[2], 9, Endianness.big);
			this.StartingCurrentSlope = Translator.ToFloat(raw[2], 13, Endianness.big);

			this.ElevatedValueDurationSeconds = Translator.ToFloat(raw[3], 1, Endianness.big);
			// The device stores minutes as a float. Convert.ToInt32 rounds half to even, so a
			// stored 2.5 gives 2 and 3.5 gives 4.
			this.ElevatedValueDurationMinutes = Convert.ToInt32(Translator.ToFloat(raw[3], 5, Endianness.big));
			this.FunctionExcitementDuration = Convert.ToInt32(Translator.ToFloat(raw[3], 9, Endianness.big));
			this.CurrentVanishDetectionThereshold = Translator.ToFloat(raw[3], 13, Endianness.big);

			this.CurrentDetectionThereshold = Translator.ToFloat(raw[4], 1, Endianness.big);
			this.VoltageVanishDetectionThereshold = Translator.ToFloat(raw[4], 5, Endianness.big);
			this.VoltageDetectionThereshold = Translator.ToFloat(raw[4], 9, Endianness.big);

			// The trigger input binding is two single bytes, module then track, at bytes 11 and 12
			// of record 0.
			this.FunctionTriggerInput.Module = raw[0][11];
			this.FunctionTriggerInput.Track = raw[0][12];

			// Word 7 is a flag word. Only bits 0 (visible) and 1 (enabled) belong to this block;
			// the other bits are left untouched.
			ushort word7 = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
			this.IsUserVisible = BitUtils.IsBitSet(word7, 0);
			this.IsEnabled = BitUtils.IsBitSet(word7, 1);
		}

		/// <summary>
		/// Przemapowuje właściwości klasy na listę surowych danych dla oprogramowania dedykowanego producenta
		/// </summary>
		/// <returns></returns>
		/// <inheritdoc />
		public override List<byte[]> Translate()
		{
			// Starting from a deep copy of the loaded records keeps any bytes this class does not
			// model, and leaves Basis itself unchanged. CreateNewBasis is used only when nothing
			// has been loaded yet.
			List<byte[]> ret = (this.Basis == null) ? CreateNewBasis() : Cloner.DeepClone(this.Basis);

			Translator.InsertUInt16(this.ModuleIdentificator, ret[0], 1, Endianness.BigEndian);
			Translator.InsertUInt16(this.FunctionIdentificator, ret[0], 3, Endianness.BigEndian);
			Translator.InsertUInt16(this.FunctionIndex, ret[0], 5, Endianness.BigEndian);
			// Turns the 0-based property back into the 1-based stored value, matching the -1 in
			// Translate(raw).
			Translator.InsertUInt16((ushort)(this.Criterium + 1), ret[0], 9, Endianness.BigEndian);

			ret[0][11] = this.FunctionTriggerInput.Module;
			ret[0][12] = this.FunctionTriggerInput.Track;

			Translator.InsertFloat(this.StartingCurrentMultiplier, ret[2], 9, Endianness.big);
			Translator.InsertFloat(this.StartingCurrentSlope, ret[2], 13, Endianness.big);

			Translator.InsertFloat(this.ElevatedValueDurationSeconds, ret[3], 1, Endianness.big);
			Translator.InsertFloat(Convert.ToSingle(this.ElevatedValueDurationMinutes), ret[3], 5, Endianness.big);
			Translator.InsertFloat(Convert.ToSingle(this.FunctionExcitementDuration), ret[3], 9, Endianness.big);
			Translator.InsertFloat(this.CurrentVanishDetectionThereshold, ret[3], 13, Endianness.big);

			Translator.InsertFloat(this.CurrentDetectionThereshold, ret[4], 1, Endianness.big);
			Translator.InsertFloat(this.VoltageVanishDetectionThereshold, ret[4], 5, Endianness.big);
			Translator.InsertFloat(this.VoltageDetectionThereshold, ret[4], 9, Endianness.big);

			// Read-modify-write, so the bits of word 7 that this block does not own keep the
			// values they had in the basis.
			ushort word7 = Translator.ToUInt16(ret[0], 7, Endianness.BigEndian);
			BitUtils.ToggleBit(ref word7, 0, this.IsUserVisible);
			BitUtils.ToggleBit(ref word7, 1, this.IsEnabled);

			Translator.InsertUInt16(word7, ret[0], 7, Endianness.BigEndian);

			return ret;
		}
		#endregion
	}
}
