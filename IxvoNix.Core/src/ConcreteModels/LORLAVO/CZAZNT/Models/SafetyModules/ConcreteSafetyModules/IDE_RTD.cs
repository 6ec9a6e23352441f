/*
 * Converts a safety-module configuration (function id 36) between change-notifying properties and
 * raw byte records, like IDE_LRW. Translate(raw) decodes header ids, a flag word, twelve two-byte
 * track bindings spread over records 1 and 2, and six float settings. Translate() writes them onto
 * a deep copy of Basis, or a new basis, so unmodelled bytes and flag bits keep their basis values.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
	public class IDE_RTD : SafetyModuleBase, IHasTrackBindings
	{
		/// <summary>
		/// Defaults to 1; decoding sets it to 0 or 1 from flag bit 13.
		/// </summary>
		private ushort criterium = 1;
		public ushort Criterium
		{
			get {
				return criterium;
			}
			set
			{
				SetProperty(ref criterium, value, nameof(Criterium));
			}
		}



		private bool blockade;
		public bool Blockade
		{
			get
			{
				return blockade;
			}
			set
			{
				SetProperty(ref blockade, value, nameof(Blockade));
			}
		}



		private float blockadeValue;
		public float BlockadeValue
		{
			get
			{
				return blockadeValue;
			}
			set
			{
				SetProperty(ref blockadeValue, value, nameof(BlockadeValue));
			}
		}



		private bool signalization;
		public bool Signalization
		{
			get
			{
				return signalization;
			}
			set
			{
				SetProperty(ref signalization, value, nameof(Signalization));
			}
		}



		private float signalizationValue;
		public float SignalizationValue
		{
			get
			{
				return signalizationValue;
			}
			set
			{
				SetProperty(ref signalizationValue, value, nameof(SignalizationValue));
			}
		}



		private bool cutOff;
		public bool CutOff
		{
			get
			{
				return cutOff;
			}
			set
			{
				SetProperty(ref cutOff, value, nameof(CutOff));
			}
		}



		private float cutOffValue;
		public float CutOffValue
		{
			get
			{
				return cutOffValue;
			}
			set
			{
				SetProperty(ref cutOffValue, value, nameof(CutOffValue));
			}
		}



		private float reversionFactor;
		public float ReversionFactor
		{
			get
			{
				return reversionFactor;
			}
			set
			{
				SetProperty(ref reversionFactor, value, nameof(ReversionFactor));
			}
		}



		private float cutOffActionTime;
		public float CutOffActionTime
		{
			get
			{
				return cutOffActionTime;
			}
			set
			{
				SetProperty(ref cutOffActionTime, value, nameof(CutOffActionTime));
			}
		}



		private float vanishTime;
		public float VanishTime
		{
			get
			{
				return vanishTime;
			}
			set
			{
				SetProperty(ref vanishTime, value, nameof(VanishTime));
			}
		}



		/// <summary>
		/// Only the low two bits survive encoding; for example, 5 is written as 1.
		/// </summary>
		private ushort actionLogic;
		public ushort ActionLogic
		{
			get
			{
				return actionLogic;
			}
			set
			{
				SetProperty(ref actionLogic, value, nameof(ActionLogic));
			}
		}



		/// <summary>
		/// Fixed at twelve entries by the constructor and not serialized. The list is read-only,
		/// but decoding sets each binding's Module and Track in place.
		/// </summary>
		private IReadOnlyList<InputOutputBinding> trackBindings;
		[JsonIgnore]
		public IReadOnlyList<InputOutputBinding> TrackBindings
		{
			get
			{
				return trackBindings;
			}
			set
			{
				SetProperty(ref trackBindings, value, nameof(TrackBindings));
			}
		}

		[JsonConstructor]
		public IDE_RTD() : base()
		{
			FunctionIdentificator = 36;
			var tb = new List<InputOutputBinding>();
			// Input labels are numbered from 1 to 12.
			for (int i = 0; i < 12; ++i)
			{
				tb.Add(new InputOutputBinding($"Wejście {i + 1}"));
			}
			TrackBindings = tb.AsReadOnly();
		}

		public override void Translate(List<byte[]> raw)
		{
			base.Translate(raw);

			ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
			FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
			FunctionIndex = Translator.ToUInt16(raw[0], 5);
			ushort flags = Translator.ToUInt16(raw[0], 7);
			IsUserVisible = BitUtils.IsBitSet(flags, 0);
			IsEnabled = BitUtils.IsBitSet(flags, 1);
			Blockade = BitUtils.IsBitSet(flags, 3);
			Signalization = BitUtils.IsBitSet(flags, 8);
			CutOff = BitUtils.IsBitSet(flags, 9);
			// Only bit 13 is read; the 16-bit copy that encoding writes at offset 9 is not read
			// back.
			Criterium = (ushort)(BitUtils.IsBitSet(flags, 13) ? 1 : 0);
			// ActionLogic is taken from the flag bits starting at bit 10, which encoding fills as
			// a two-bit field.
			ActionLogic = (ushort)(BitUtils.TakeBits(flags, 10, 12));

			// i steps by two from 0 to 22, so bindings 0 to 7 fill record 1 bytes 1 to 16 and
			// bindings 8 to 11 fill record 2 bytes 1 to 8. For example, binding 9 (i = 18) uses
			// record 2 bytes 3 and 4.
			for (int i = 0; i < 2 * TrackBindings.Count; i += 2)
			{
				// Module bytes are stored offset by 8; values below 8 clamp to module 0.
				TrackBindings[i / 2].Module = (byte)(raw[i / 16 + 1][i % 16 + 1] - 8).LimitToRange(0, 255);
				TrackBindings[i / 2].Track = raw[i / 16 + 1][i % 16 + 2];
			}
			// Record 2 floats start at offset 9, just after the last track-binding bytes.
			BlockadeValue = Translator.ToFloat(raw[2], 9);
			SignalizationValue = Translator.ToFloat(raw[2], 13);
			CutOffValue = Translator.ToFloat(raw[3], 1);
			CutOffActionTime = Translator.ToFloat(raw[4], 5);
			VanishTime = Translator.ToFloat(raw[4], 9);
			ReversionFactor = Translator.ToFloat(raw[5], 5);
		}

		public override List<byte[]> Translate()
		{
			// Cloning leaves Basis unchanged and keeps every byte not written below.
			List<byte[]> result = Basis == null ? CreateNewBasis() : Basis.DeepClone();

			Translator.InsertUInt16(ModuleIdentificator, result[0], 1);
			Translator.InsertUInt16(FunctionIdentificator, result[0], 3);
			Translator.InsertUInt16(FunctionIndex, result[0], 5);
			// Criterium is written here as a 16-bit value and again below as flag bit 13, which
			// any non-zero value sets.
			Translator.InsertUInt16(Criterium, result[0], 9);

			// The flag word comes from the basis, and only the modelled bits are overwritten.
			ushort flags = Translator.ToUInt16(result[0], 7);
			flags.ToggleBit(0, IsUserVisible);
			flags.ToggleBit(1, IsEnabled);
			flags.ToggleBit(3, Blockade);
			flags.ToggleBit(8, Signalization);
			flags.ToggleBit(9, CutOff);
			flags.ToggleBit(13, Criterium > 0);
			// ActionLogic is masked to two bits and placed at bit 10.
			flags.CopyBits((ushort)((ActionLogic & 3) << 10), 10, 2);
			Translator.InsertUInt16(flags, result[0], 7);

			for (int i = 0; i < 2 * TrackBindings.Count; i += 2)
			{
				// Module 0 is written as 0, so an unbound input decodes back to 0; other modules
				// are written plus 8.
				result[i / 16 + 1][i % 16 + 1] = (byte)(TrackBindings[i / 2].Module > 0 ? (TrackBindings[i / 2].Module + 8).LimitToRange(0, 255) : 0);
				result[i / 16 + 1][i % 16 + 2] = TrackBindings[i / 2].Track;
			}

			Translator.InsertFloat(BlockadeValue, result[2], 9);
			Translator.InsertFloat(SignalizationValue, result[2], 13);
			Translator.InsertFloat(CutOffValue, result[3], 1);
			Translator.InsertFloat(CutOffActionTime, result[4], 5);
			Translator.InsertFloat(VanishTime, result[4], 9);
			Translator.InsertFloat(ReversionFactor, result[5], 5);

			return result;
		}


	}
}
