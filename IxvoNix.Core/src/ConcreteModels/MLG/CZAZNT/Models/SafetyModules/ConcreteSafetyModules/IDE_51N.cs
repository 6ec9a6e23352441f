using Common.Library;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
	/// <summary>
	/// Definicja bloku PoSN-u inżynierskiego IDE/51N nadprądowo-zwarciowe I zabezpieczenie ziemnozwarciowe
	/// <para>PL_1</para>
	/// </summary>
	public class IDE_51N : SafetyModuleBase
	{
		#region Properties

		/// <summary>
		/// Rodzaj kryterium zadziałania
		/// </summary>
		private ushort criteriumMode = 0;
		public ushort CriteriumMode
		{
			get
			{
				return this.criteriumMode;
			}
			set
			{
				this.SetProperty<ushort>(ref this.criteriumMode, value, "CriteriumMode");
			}
		}

		/// <summary>
		/// Prąd rozruchowy [A]
		/// </summary>
		private int startingCurrent = 2000;
		public int StartingCurrent
		{
			get
			{
				return this.startingCurrent;
			}
			set
			{
				this.SetProperty<int>(ref this.startingCurrent, value, "StartingCurrent");
			}
		}

		/// <summary>
		/// Współczynnik powrotu
		/// </summary>
		private float reversionFactor = 0.98f;
		public float ReversionFactor
		{
			get
			{
				return this.reversionFactor;
			}
			set
			{
				this.SetProperty<float>(ref this.reversionFactor, value, "ReversionFactor");
			}
		}

		/// <summary>
		/// Zależność czasowa
		/// </summary>
		private ushort dependentTimeProfile = 0;
		public ushort DependentTimeProfile
		{
			get
			{
				return this.dependentTimeProfile;
			}
			set
			{
				this.SetProperty<ushort>(ref this.dependentTimeProfile, value, "DependentTimeProfile");
			}
		}

		/// <summary>
		/// Mnożnik czasowy K2
		/// </summary>
		private float timeMultiplicatorK2 = 1.0f;
		public float TimeMultiplicatorK2
		{
			get
			{
				return this.timeMultiplicatorK2;
			}
			set
			{
				this.SetProperty<float>(ref this.timeMultiplicatorK2, value, "TimeMultiplicatorK2");
			}
		}

		/// <summary>
		/// Mnożnik czasowy K1
		/// </summary>
		private float timeMultiplicatorK1 = 0.086f;
		public float TimeMultiplicatorK1
		{
			get
			{
				return this.timeMultiplicatorK1;
			}
			set
			{
				this.SetProperty<float>(ref this.timeMultiplicatorK1, value, "TimeMultiplicatorK1");
			}
		}

		/// <summary>
		/// Parametr α
		/// </summary>
		private float alphaParameter = 0.02f;
		public float AlphaParameter
		{
			get
			{
				return this.alphaParameter;
			}
			set
			{
				this.SetProperty<float>(ref this.alphaParameter, value, "AlphaParameter");
			}
		}

		/// <summary>
		/// Współczynnik C
		/// </summary>
		private float cFactor = 0.019f;
		public float CFactor
		{
			get
			{
				return this.cFactor;
			}
			set
			{
				this.SetProperty<float>(ref this.cFactor, value, "CFactor");
			}
		}

		/// <summary>
		/// Zależność czasowa zaniku
		/// </summary>
		private ushort vanishTimeProfile = 0;
		public ushort VanishTimeProfile
		{
			get
			{
				return this.vanishTimeProfile;
			}
			set
			{
				this.SetProperty<ushort>(ref this.vanishTimeProfile, value, "VanishTimeProfile");
			}
		}

		/// <summary>
		/// Czas zaniku
		/// </summary>
		private float vanishTime = 1.0f;
		public float VanishTime
		{
			get
			{
				return this.vanishTime;
			}
			set
			{
				this.SetProperty<float>(ref this.vanishTime, value, "VanishTime");
			}
		}

		/// <summary>
		/// Mnożnik zaniku
		/// </summary>
		private float vanishTimeMultiplicator = 1.0f;
		public float VanishTimeMultiplicator
		{
			get
			{
				return this.vanishTimeMultiplicator;
			}
			set
			{
				this.SetProperty<float>(ref this.vanishTimeMultiplicator, value, "VanishTimeMultiplicator");
			}
		}

		/// <summary>
		/// Współczynnik zaniku
		/// </summary>
		private float alphaProfileFactor = 1.0f;
		public float AlphaProfileFactor
		{
			get
			{
				return this.alphaProfileFactor;
			}
			set
			{
				this.SetProperty<float>(ref this.alphaProfileFactor, value, "AlphaProfileFactor");
			}
		}

		/// <summary>
		/// Blokada kierunkowa
		/// </summary>
		private bool directionBlockade = true;
		public bool DirectionBlockade
		{
			get
			{
				return this.directionBlockade;
			}
			set
			{
				this.SetProperty<bool>(ref this.directionBlockade, value, "DirectionBlockade");
			}
		}

		/// <summary>
		/// Używany tylko przy detektorze reaktywnym
		/// Maksymalny kąt czułości [deg]
		/// </summary>
		private short maxSensitivityAngle = 1;
		public short MaxSensitivityAngle
		{
			get
			{
				return this.maxSensitivityAngle;
			}
			set
			{
				this.SetProperty<short>(ref this.maxSensitivityAngle, value, "MaxSensitivityAngle");
			}
		}

		/// <summary>
		/// Minimalne napięcie rozruchowe Umin [V]
		/// </summary>
		private ushort minimumStartingVoltage = 1;
		public ushort MinimumStartingVoltage
		{
			get
			{
				return this.minimumStartingVoltage;
			}
			set
			{
				this.SetProperty<ushort>(ref this.minimumStartingVoltage, value, "MinimumStartingVoltage");
			}
		}

		/// <summary>
		/// Blokuj wszystkie zabezpieczenia po zadziałaniu tego zabezpieczenia
		/// </summary>
		private bool blockAfterAction = true;
		public bool BlockAfterAction
		{
			get
			{
				return this.blockAfterAction;
			}
			set
			{
				this.SetProperty<bool>(ref this.blockAfterAction, value, "BlockAfterAction");
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Konstruktor
		/// </summary>
		public IDE_51N() : base()
		{
			// Read back from the record by Translate(raw) and written into every record
			// Translate() produces.
			this.FunctionIdentificator = 0x28; //decimal 40
		}
		#endregion

		#region Methods
		/// <summary>
		/// Przemapowuje listę surowych danych z oprogramowania dedykowanego producenta na właściwości klasy
		/// <para>List <byte[]> raw:
		/// <para>index 0: definicja zestawu LAN</para>
		/// <para>index 2: pierwsze 4 wartości nastawcze dla pętli prądowych (2 i 3)</para>
		/// <para>index 3: druga porcja 4 wartości nastawczych dla pętli prądowych (1, 2, 3, 4)</para>
		/// <para>index 4: pierwsze 4 wartości nastawcze dla pętli napięciowych (A, B, C, D)</para>
		/// <para>index 5: druga porcja 4 wartości nastawczych dla pętli napięciowych (F, L) oraz definicji kąta maksymalnej czułości (Max sensitivity angle)</para>
		/// </summary>
		/// <param name="raw"></param>
		public override void Translate(List<byte[]> raw)
		{
			base.Translate(raw);

			this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
			this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
			this.FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);
			// The stored profile codes are 1-based. A stored 0 underflows and wraps to 65535 after
			// the cast, because nothing clamps it here.
			this.DependentTimeProfile = (ushort)(Translator.ToUInt16(raw[0], 13, Endianness.BigEndian) - 1);
			this.VanishTimeProfile = (ushort)(Translator.ToUInt16(raw[0], 15, Endianness.BigEndian) - 1);

			// The record stores the current divided by 1000. A stored 2.0 gives 2000. The cast
			// truncates, so 1.9996 gives 1999.
			this.StartingCurrent = (int)(Translator.ToFloat(raw[2], 9, Endianness.big) * 1000);
			// The reversion factor is in record 5, not next to the other settings in records 2 to
			// 4.
			this.ReversionFactor = Translator.ToFloat(raw[5], 5, Endianness.big);

			this.TimeMultiplicatorK2 = Translator.ToFloat(raw[2], 13, Endianness.big);
			this.TimeMultiplicatorK1 = Translator.ToFloat(raw[3], 1, Endianness.big);
			this.AlphaParameter = Translator.ToFloat(raw[3], 5, Endianness.big);
			this.CFactor = Translator.ToFloat(raw[3], 9, Endianness.big);
			this.VanishTime = Translator.ToFloat(raw[3], 13, Endianness.big);
			this.VanishTimeMultiplicator = Translator.ToFloat(raw[4], 1, Endianness.big);
			this.AlphaProfileFactor = Translator.ToFloat(raw[4], 5, Endianness.big);
			// Both values are stored as floats, and the casts drop the fraction, so a stored 12.7
			// gives 12.
			this.MinimumStartingVoltage = (ushort)Translator.ToFloat(raw[4], 9, Endianness.big);
			this.MaxSensitivityAngle = (short)Translator.ToFloat(raw[4], 13, Endianness.big);

			ushort word7 = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
			this.IsUserVisible = BitUtils.IsBitSet(word7, 0);
			this.IsEnabled = BitUtils.IsBitSet(word7, 1);
			// Bits 2 and 5 each become a 0/1 enum value. Bit 4 is not read by this block.
			this.ActionType = (ushort)(BitUtils.IsBitSet(word7, 2) == true ? 1 : 0);
			this.BlockAfterAction = BitUtils.IsBitSet(word7, 3);
			this.CriteriumMode = (ushort)(BitUtils.IsBitSet(word7, 5) == true ? 1 : 0);
			this.DirectionBlockade = BitUtils.IsBitSet(word7, 6);
		}

		/// <summary>
		/// Przemapowuje właściwości klasy na listę surowych danych dla oprogramowania dedykowanego producenta
		/// </summary>
		/// <returns></returns>
		/// <inheritdoc />
		public override List<byte[]> Translate()
		{
			List<byte[]> ret = (this.Basis == null) ? CreateNewBasis() : Cloner.DeepClone(this.Basis);

			Translator.InsertUInt16(this.ModuleIdentificator, ret[0], 1, Endianness.BigEndian);
			Translator.InsertUInt16(this.FunctionIdentificator, ret[0], 3, Endianness.BigEndian);
			Translator.InsertUInt16(this.FunctionIndex, ret[0], 5, Endianness.BigEndian);
			Translator.InsertUInt16((ushort)(this.DependentTimeProfile + 1), ret[0], 13, Endianness.BigEndian);
			Translator.InsertUInt16((ushort)(this.VanishTimeProfile + 1), ret[0], 15, Endianness.BigEndian);

			// Rebuilds word 7 from zero: bits 0 visible, 1 enabled, 2 action type, 3 block after
			// action, 5 criterion mode, 6 direction blockade. Any other bits in the basis,
			// including bit 4, are cleared. ActionType and CriteriumMode are shifted as they are,
			// so a value above 1 spills into neighbouring bits.
			Translator.InsertUInt16(
				(ushort)((ushort)((ushort)((ushort)(
					((ushort)0 | Convert.ToUInt16(this.DirectionBlockade == true ? 1 : 0) << 6) |
					Convert.ToUInt16(this.BlockAfterAction == true ? 1 : 0) << 3) |
					Convert.ToUInt16(this.ActionType << 2)) | Convert.ToUInt16(this.CriteriumMode << 5) |
					Convert.ToUInt16(this.IsEnabled == true ? 1 : 0) << 1) | Convert.ToUInt16(this.IsUserVisible == true ? 1 : 0)),
					ret[0], 7, Endianness.BigEndian);

			// The inverse of the *1000 in Translate(raw): 2000 is written as 2.0.
			Translator.InsertFloat(this.StartingCurrent / 1000.0f, ret[2], 9, Endianness.big);
			Translator.InsertFloat(this.TimeMultiplicatorK2, ret[2], 13, Endianness.big);
			Translator.InsertFloat(this.TimeMultiplicatorK1, ret[3], 1, Endianness.big);
			Translator.InsertFloat(this.AlphaParameter, ret[3], 5, Endianness.big);
			Translator.InsertFloat(this.CFactor, ret[3], 9, Endianness.big);
			Translator.InsertFloat(this.VanishTime, ret[3], 13, Endianness.big);
			Translator.InsertFloat(this.VanishTimeMultiplicator, ret[4], 1, Endianness.big);
			Translator.InsertFloat(this.AlphaProfileFactor, ret[4], 5, Endianness.big);
			// The integer settings go out as floats, mirroring the float reads in Translate(raw).
			Translator.InsertFloat(this.MinimumStartingVoltage, ret[4], 9, Endianness.big);
			Translator.InsertFloat(this.MaxSensitivityAngle, ret[4], 13, Endianness.big);
			Translator.InsertFloat(this.ReversionFactor, ret[5], 5, Endianness.big);

			return ret;
		}
		#endregion

	}
}
