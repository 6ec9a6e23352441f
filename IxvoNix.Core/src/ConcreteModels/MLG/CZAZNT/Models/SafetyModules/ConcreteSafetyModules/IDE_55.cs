using Common.Library;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
	/// <summary>
	/// Definicja bloku PoSN-u inżynierskiego IDE/55 zabezpieczenia mocowo-prądowe Po[i]
	/// <para>WM_35</para>
	/// </summary>
	public class IDE_55 : SafetyModuleBase
	{
		#region Properties

		/// <summary>
		/// Minimalna liczba pobudzonych faz
		/// </summary>
		private ushort minimumNumberOfEnergizedPhases = 0;
		public ushort MinimumNumberOfEnergizedPhases
		{
			get
			{
				return this.minimumNumberOfEnergizedPhases;
			}
			set
			{
				this.SetProperty<ushort>(ref this.minimumNumberOfEnergizedPhases, value, "MinimumNumberOfEnergizedPhases");
			}
		}

		/// <summary>
		/// Rodzaj pomiaru mocy
		/// </summary>
		private int powerMeasurementMethod;
		public int PowerMeasurementMethod
		{
			get
			{
				return this.powerMeasurementMethod;
			}
			set
			{
				this.SetProperty<int>(ref this.powerMeasurementMethod, value, "PowerMeasurementMethod");
			}
		}

		/// <summary>
		/// Tryb działania
		/// </summary>
		private int actionMode;
		public int ActionMode
		{
			get
			{
				return this.actionMode;
			}
			set
			{
				this.SetProperty<int>(ref this.actionMode, value, "ActionMode");
			}
		}

		/// <summary>
		/// Wartość rozruchowa 'Po'
		/// </summary>
		private float startingValue;
		public float StartingValue
		{
			get
			{
				return this.startingValue;
			}
			set
			{
				this.SetProperty<float>(ref this.startingValue, value, "StartingValue");
			}
		}

		/// <summary>
		/// Wartość powrotu 'Por'
		/// </summary>
		private float reversionValue;
		public float ReversionValue
		{
			get
			{
				return this.reversionValue;
			}
			set
			{
				this.SetProperty<float>(ref this.reversionValue, value, "ReversionValue");
			}
		}

		/// <summary>
		/// Szpilkowy, stały czas zadziałania
		/// </summary>
		private float actionTime;
		public float ActionTime
		{
			get
			{
				return this.actionTime;
			}
			set
			{
				this.SetProperty<float>(ref this.actionTime, value, "ActionTime");
			}
		}

		/// <summary>
		/// Stosunek powrotu wartości wyłączających 'kpo'
		/// </summary>
		private float reversionFactor;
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
		/// Minimalny wymagany współczynnik mocy Ps
		/// </summary>
		private float minimumPower;
		public float MinimumPower
		{
			get
			{
				return this.minimumPower;
			}
			set
			{
				this.SetProperty<float>(ref this.minimumPower, value, "MinimumPower");
			}
		}

		/// <summary>
		/// Blokuj wszystkie zabezpieczenia po zadziałaniu tego zabezpieczenia
		/// </summary>
		private bool blockAfterAction;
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
		public IDE_55() : base()
		{
			// Read back from the record by Translate(raw) and written into every record
			// Translate() produces.
			this.FunctionIdentificator = 0x23; //decimal 35
		}
		#endregion

		#region Methods
		/// <summary>
		/// Przemapowuje listę surowych danych z oprogramowania dedykowanego producenta na właściwości klasy
		/// <para>List <byte[]> raw:
		/// <para>index 0: definicja zestawu LAN</para>
		/// <para>index 2: pierwsze 4 wartości nastawcze 'Po' oraz 'Por'</para>
		/// <para>index 4: druga porcja 4 wartości nastawczych definicji minimalnej mocy</para>
		/// <para>index 5: trzecia porcja 4 wartości nastawczych 'Ta' oraz 'kpo'</para>
		/// </summary>
		/// <param name="raw"></param>
		public override void Translate(List<byte[]> raw)
		{
			base.Translate(raw);

			this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
			this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
			this.FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);

			// The record codes the measurement method with an offset of 6: a stored 6 becomes 0,
			// and the property is written back +6. A stored value below 6 gives a negative method.
			this.PowerMeasurementMethod = Translator.ToUInt16(raw[0], 9, Endianness.BigEndian) - 6;
			// Unlike the other blocks, the phase count is a plain integer with no 1-based offset.
			this.MinimumNumberOfEnergizedPhases = Translator.ToUInt16(raw[0], 11, Endianness.BigEndian);

			this.StartingValue = Translator.ToFloat(raw[2], 9, Endianness.big);
			this.ReversionValue = Translator.ToFloat(raw[2], 13, Endianness.big);

			// Record 3 is not read. It comes through from the basis unchanged when the block is
			// written back.
			this.MinimumPower = Translator.ToFloat(raw[4], 1, Endianness.big);

			this.ActionTime = Translator.ToFloat(raw[5], 1, Endianness.big);
			this.ReversionFactor = Translator.ToFloat(raw[5], 5, Endianness.big);

			ushort word7 = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
			this.IsUserVisible = BitUtils.IsBitSet(word7, 0);
			this.IsEnabled = BitUtils.IsBitSet(word7, 1);
			this.ActionType = (ushort)(BitUtils.IsBitSet(word7, 2) == true ? 1 : 0);
			this.BlockAfterAction = BitUtils.IsBitSet(word7, 3);
			// The action mode comes from the top bits of word 7, and Translate() writes back only
			// its two lowest bits at 13..14.
			this.ActionMode = BitUtils.TakeBits(word7, 13, 15);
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

			Translator.InsertUInt16((ushort)(this.PowerMeasurementMethod + 6), ret[0], 9, Endianness.BigEndian);
			Translator.InsertUInt16(this.MinimumNumberOfEnergizedPhases, ret[0], 11, Endianness.BigEndian);

			// Read-modify-write, so the word 7 bits that this block does not model stay as they
			// are in the basis.
			ushort word7 = Translator.ToUInt16(ret[0], 7, Endianness.BigEndian);
			BitUtils.ToggleBit(ref word7, 0, this.IsUserVisible);
			BitUtils.ToggleBit(ref word7, 1, this.IsEnabled);
			// Any ActionType greater than 0 sets bit 2, so it reads back as 1.
			BitUtils.ToggleBit(ref word7, 2, this.ActionType > 0);
			BitUtils.ToggleBit(ref word7, 3, this.BlockAfterAction);

			// Masking with 0x0003 keeps the mode to two bits. A mode of 5 is stored as 1, and
			// writing it never touches bit 15.
			BitUtils.CopyBits(ref word7, (ushort)((this.ActionMode & 0x0003) << 13), 13, 2);

			Translator.InsertUInt16(word7, ret[0], 7, Endianness.BigEndian);

			Translator.InsertFloat(this.StartingValue, ret[2], 9, Endianness.big);
			Translator.InsertFloat(this.ReversionValue, ret[2], 13, Endianness.big);

			Translator.InsertFloat(this.MinimumPower, ret[4], 1, Endianness.big);

			Translator.InsertFloat(this.ActionTime, ret[5], 1, Endianness.big);
			Translator.InsertFloat(this.ReversionFactor, ret[5], 5, Endianness.big);

			return ret;
		}
		#endregion
	}
}
