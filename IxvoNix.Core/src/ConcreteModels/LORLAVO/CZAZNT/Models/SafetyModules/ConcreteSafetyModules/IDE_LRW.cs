/*
 * Converts one safety-module configuration (function id 48) between change-notifying properties
 * and the list of raw byte records of the device format. Translate(raw) decodes record 0 into
 * header ids, a 16-bit flag word and three track bindings. It reads the two starting currents and
 * four safety-module index bytes from record 2, times and delays from records 3 and 4, and the
 * reversion factor from record 5. Translate() writes the same fields onto a deep copy of Basis, or
 * a new basis, so bytes and flag bits this class does not model keep their basis values.
 * SafetyInfos must be filled before decoding, since safety-module indexes are looked up in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
	public class IDE_LRW : SafetyModuleBase, IUsesSafetyList
	{
		/// <summary>
		/// Holds the decoded two-bit criterion field minus one, so a field value of 1 gives 0 and a
		/// field value of 0 gives -1.
		/// </summary>
		private int criterium;

		public int Criterium
		{
			get
			{
				return criterium;
			}
			set
			{
				SetProperty(ref criterium, value, nameof(Criterium));
			}
		}


		private float lrwStartingCurrent;

		public float LRWStartingCurrent
		{
			get
			{
				return lrwStartingCurrent;
			}
			set
			{
				SetProperty(ref lrwStartingCurrent, value, nameof(LRWStartingCurrent));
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


		private bool undeterminedStateTrigger;

		public bool UndeterminedStateTrigger
		{
			get
			{
				return undeterminedStateTrigger;
			}
			set
			{
				SetProperty(ref undeterminedStateTrigger, value, nameof(UndeterminedStateTrigger));
			}
		}


		private bool ioStateTrigger;

		public bool IOStateTrigger
		{
			get
			{
				return ioStateTrigger;
			}
			set
			{
				SetProperty(ref ioStateTrigger, value, nameof(IOStateTrigger));
			}
		}


		/// <summary>
		/// Held as an int but stored as the single flag bit 7: decoding yields only 0 or 1, and
		/// encoding sets the bit for any positive value.
		/// </summary>
		private int extractIOMode;

		public int ExtractIOMode
		{
			get
			{
				return extractIOMode;
			}
			set
			{
				SetProperty(ref extractIOMode, value, nameof(ExtractIOMode));
			}
		}


		/// <summary>
		/// The property holds the record value times 1000; for example, a stored 0.5 reads as 500,
		/// and encoding divides by 1000 again.
		/// </summary>
		private float ioStartingCurrent;

		public float IOStartingCurrent
		{
			get
			{
				return ioStartingCurrent;
			}
			set
			{
				SetProperty(ref ioStartingCurrent, value, nameof(IOStartingCurrent));
			}
		}


		private float ioTime;

		public float IOTime
		{
			get
			{
				return ioTime;
			}
			set
			{
				SetProperty(ref ioTime, value, nameof(IOTime));
			}
		}

		private List<InputOutputBinding> trackModuleBindings;
		public List<InputOutputBinding> TrackModuleBindings
		{
			get
			{
				return trackModuleBindings;
			}
			set
			{
				SetProperty(ref trackModuleBindings, value, nameof(TrackModuleBindings));
			}
		}

		private List<SafetyModuleBinding> safetyModuleBindings;
		public List<SafetyModuleBinding> SafetyModuleBindings
		{
			get
			{
				return safetyModuleBindings;
			}
			set
			{
				SetProperty(ref safetyModuleBindings, value, nameof(SafetyModuleBindings));
			}
		}

		private List<BlockadeDelayBinding> lrwOperations;
		public List<BlockadeDelayBinding> LRWOperations
		{
			get
			{
				return lrwOperations;
			}
			set
			{
				SetProperty(ref lrwOperations, value, nameof(LRWOperations));
			}
		}



		/// <summary>
		/// True on a new object until decoding replaces it with flag bit 3.
		/// </summary>
		private bool blockAfterAction = true;
		public bool BlockAfterAction
		{
			get
			{
				return blockAfterAction;
			}
			set
			{
				SetProperty(ref blockAfterAction, value, nameof(BlockAfterAction));
			}
		}



		/// <summary>
		/// Not serialized and supplied by the caller. Translate(raw) searches it for each
		/// safety-module index, so it must be set before decoding, or FirstOrDefault throws
		/// ArgumentNullException.
		/// </summary>
		[JsonIgnore]
		public IReadOnlyList<SafetyModuleShortInfo> SafetyInfos { get; set; }

		public IDE_LRW() : base()
		{
			// Decoding overwrites this with the id found in record 0.
			FunctionIdentificator = 48;

			// Four slots, one for each index byte at record 2 offsets 2, 4, 6 and 8.
			SafetyModuleBindings = (new int[4]).Select(x => new SafetyModuleBinding("")).ToList();
			// Three entries are required, because both translate methods address indexes 0 to 2 at
			// record 0 bytes 11 to 16.
			TrackModuleBindings = new List<InputOutputBinding>{
				 new InputOutputBinding("Pobudzenie LRW od sekcji własnej"),
				 new InputOutputBinding("Pobudzenie LRW od sekcji drugiej"),
				 new InputOutputBinding("Pobudzenie LRW od sekcji trzeciej")
			};

			// Five entries are required, because both translate methods address indexes 0 to 4 for
			// delays and blockade bits.
			LRWOperations = (new int[5]).Select(x => new BlockadeDelayBinding()).ToList();
		}

		public override void Translate(List<byte[]> raw)
		{
			base.Translate(raw);
			// Record 0 holds three 16-bit ids at offsets 1, 3 and 5, followed by the flag word at
			// offset 7.
			ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
			FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
			FunctionIndex = Translator.ToUInt16(raw[0], 5);
			LRWStartingCurrent = Translator.ToFloat(raw[2], 9);
			IOStartingCurrent = 1000 * Translator.ToFloat(raw[2], 13);
			IOTime = Translator.ToFloat(raw[3], 1);
			LRWOperations[0].Delay = Translator.ToFloat(raw[3], 5);
			LRWOperations[1].Delay = Translator.ToFloat(raw[3], 9);
			LRWOperations[2].Delay = Translator.ToFloat(raw[3], 13);
			LRWOperations[3].Delay = Translator.ToFloat(raw[4], 1);
			LRWOperations[4].Delay = Translator.ToFloat(raw[4], 5);
			ReversionFactor = Translator.ToFloat(raw[5], 5);

			// Bits 2, 14 and 15 are not read here; encoding copies them unchanged from the basis.
			ushort flags = Translator.ToUInt16(raw[0], 7);
			IsUserVisible = BitUtils.IsBitSet(flags, 0);
			IsEnabled = BitUtils.IsBitSet(flags, 1);
			BlockAfterAction = BitUtils.IsBitSet(flags, 3);
			IOStateTrigger = BitUtils.IsBitSet(flags, 6);
			ExtractIOMode = Convert.ToUInt16(BitUtils.IsBitSet(flags, 7));
			UndeterminedStateTrigger = BitUtils.IsBitSet(flags, 8);
			LRWOperations[0].Blockade = BitUtils.IsBitSet(flags, 9);
			LRWOperations[1].Blockade = BitUtils.IsBitSet(flags, 10);
			LRWOperations[2].Blockade = BitUtils.IsBitSet(flags, 11);
			LRWOperations[3].Blockade = BitUtils.IsBitSet(flags, 12);
			LRWOperations[4].Blockade = BitUtils.IsBitSet(flags, 13);
			// Subtracting one mirrors the +1 added on encode, so the field and the property stay
			// one apart.
			Criterium = BitUtils.TakeBits(flags, 4, 6) - 1;
			// Module bytes are stored offset by 8: raw 10 gives module 2, and raw values below 8
			// clamp to module 0.
			TrackModuleBindings[0].Module = (byte)(raw[0][11] - 8).LimitToRange(0, 255);
			TrackModuleBindings[0].Track = raw[0][12];
			TrackModuleBindings[1].Module = (byte)(raw[0][13] - 8).LimitToRange(0, 255);
			TrackModuleBindings[1].Track = raw[0][14];
			TrackModuleBindings[2].Module = (byte)(raw[0][15] - 8).LimitToRange(0, 255);
			TrackModuleBindings[2].Track = raw[0][16];
			// Slot i reads its index from record 2 byte 2 + 2i, so slot 2 reads byte 6. It keeps
			// the first SafetyInfos entry with that Index, or null when none matches.
			SafetyModuleBindings.ForEachIndexed((binding, i) =>
			{
				int indexFromData = raw[2][2 + (2 * i)];
				binding.BindedModule = SafetyInfos.FirstOrDefault(sft => sft.Index == indexFromData);
			});
		}

		public override List<byte[]> Translate()
		{
			// Cloning leaves Basis itself unchanged, and every byte not written below keeps its
			// basis value.
			List<byte[]> result = Basis == null ? CreateNewBasis() : Basis.DeepClone();

			Translator.InsertUInt16(ModuleIdentificator, result[0], 1);
			Translator.InsertUInt16(FunctionIdentificator, result[0], 3);
			Translator.InsertUInt16(FunctionIndex, result[0], 5);
			Translator.InsertFloat(LRWStartingCurrent, result[2], 9);
			Translator.InsertFloat(IOStartingCurrent / 1000, result[2], 13);
			Translator.InsertFloat(IOTime, result[3], 1);
			Translator.InsertFloat(LRWOperations[0].Delay, result[3], 5);
			Translator.InsertFloat(LRWOperations[1].Delay, result[3], 9);
			Translator.InsertFloat(LRWOperations[2].Delay, result[3], 13);
			Translator.InsertFloat(LRWOperations[3].Delay, result[4], 1);
			Translator.InsertFloat(LRWOperations[4].Delay, result[4], 5);
			Translator.InsertFloat(ReversionFactor, result[5], 5);
			// The flag word is taken from the basis and only the modelled bits are overwritten, so
			// the other bits pass through.
			ushort flags = Translator.ToUInt16(result[0], 7);
			flags.ToggleBit(0, IsUserVisible);
			flags.ToggleBit(1, IsEnabled);
			flags.ToggleBit(3, BlockAfterAction);
			flags.ToggleBit(6, IOStateTrigger);
			flags.ToggleBit(7, ExtractIOMode > 0);
			flags.ToggleBit(8, UndeterminedStateTrigger);
			flags.ToggleBit(9, LRWOperations[0].Blockade);
			flags.ToggleBit(10, LRWOperations[1].Blockade);
			flags.ToggleBit(11, LRWOperations[2].Blockade);
			flags.ToggleBit(12, LRWOperations[3].Blockade);
			flags.ToggleBit(13, LRWOperations[4].Blockade);

			// Criterium + 1 is masked to two bits and placed at bit 4: Criterium 0 writes 1, and
			// Criterium -1 writes 0.
			flags.CopyBits((ushort)(((Criterium + 1) & 3) << 4), 4, 2);
			Translator.InsertUInt16(flags, result[0], 7);
			// Module 0 is written as 0 instead of 8, so an unbound slot decodes back to 0; module
			// 2 is written as 10.
			result[0][11] = TrackModuleBindings[0].Module > 0 ? (byte)(TrackModuleBindings[0].Module + 8).LimitToRange(0, 256) : (byte)0;
			result[0][12] = TrackModuleBindings[0].Track;
			result[0][13] = TrackModuleBindings[1].Module > 0 ? (byte)(TrackModuleBindings[1].Module + 8).LimitToRange(0, 256) : (byte)0;
			result[0][14] = TrackModuleBindings[1].Track;
			result[0][15] = TrackModuleBindings[2].Module > 0 ? (byte)(TrackModuleBindings[2].Module + 8).LimitToRange(0, 256) : (byte)0;
			result[0][16] = TrackModuleBindings[2].Track;
			// A slot with no bound module writes index 0.
			SafetyModuleBindings.ForEachIndexed((binding, i) =>
			{
				result[2][2 + 2 * i] = Convert.ToByte(binding.BindedModule?.Index ?? 0);
			});

			return result;
		}



	}
}
