/*
 * Maps two protection functions, numbers 30 and 31, between a list of raw byte blocks and typed
 * properties set through SetProperty. Each class decodes with Translate(raw), reading identifiers
 * and a mode bit word from block 0 and four-byte floats from blocks 2 to 5. Each encodes with
 * Translate(), writing the same values into a deep clone of Basis or into a new basis. Both
 * classes share the mode word layout, including a two-bit ActionMode field at bit 13 stored as
 * ActionMode + 1. They also share the offsets for action voltage, action current, action time and
 * reset time. They differ only in their float at block 2 offset 9 and in one extra float.
 */
using Common.Library;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    /// <summary>
    /// Module for function number 30. Its fields default to zero and false until Translate(raw)
    /// fills them.
    /// </summary>
    public class IDE_81R1: SafetyModuleBase
    {
        /// <summary>
        /// Bit 5 of the mode word. Despite the int type, any value above 0 encodes as a set bit,
        /// and decoding yields only 0 or 1.
        /// </summary>
        private int estimateChoice;
        /// <summary>
        /// A two-bit field at bit 13 of the mode word, offset by one on the wire: 0 is written as 1
        /// and 2 as 3.
        /// </summary>
        private int actionMode;
        private float startingFrequencyDerivative;
        /// <summary>
        /// Read from and written to block 5 offset 5, a slot IDE_81R2 does not map.
        /// </summary>
        private float reversionFactor;
        private float minimumActionVoltage;
        private float minimumActionCurrent;
        /// <summary>
        /// ActionTime sits at block 2 offset 13 and ResetTime at block 3 offset 1, the same places
        /// IDE_81R2 uses.
        /// </summary>
        private float actionTime;
        private float resetTime;
        private bool blockAfterAction;

        public int EstimateChoice
        {
            get => estimateChoice;
            set => SetProperty(ref estimateChoice, value, nameof(EstimateChoice));
        }
        public int ActionMode
        {
            get => actionMode;
            set => SetProperty(ref actionMode, value, nameof(ActionMode));
        }
        public float StartingFrequencyDerivative
        {
            get => startingFrequencyDerivative;
            set => SetProperty(ref startingFrequencyDerivative, value, nameof(StartingFrequencyDerivative));
        }
        public float ReversionFactor
        {
            get => reversionFactor;
            set => SetProperty(ref reversionFactor, value, nameof(ReversionFactor));
        }
        public float MinimumActionVoltage
        {
            get => minimumActionVoltage;
            set => SetProperty(ref minimumActionVoltage, value, nameof(MinimumActionVoltage));
        }
        public float MinimumActionCurrent
        {
            get => minimumActionCurrent;
            set => SetProperty(ref minimumActionCurrent, value, nameof(MinimumActionCurrent));
        }
        public float ActionTime
        {
            get => actionTime;
            set => SetProperty(ref actionTime, value, nameof(ActionTime));
        }
        public float ResetTime
        {
            get => resetTime;
            set => SetProperty(ref resetTime, value, nameof(ResetTime));
        }
        public bool BlockAfterAction
        {
            get => blockAfterAction;
            set => SetProperty(ref blockAfterAction, value, nameof(BlockAfterAction));
        }

        /// <summary>
        /// Sets function number 30 for a new instance. Decoding replaces it with the value at block
        /// 0 offset 3.
        /// </summary>
        public IDE_81R1() : base() 
        { 
            FunctionIdentificator = 30;
        }

        /// <summary>
        /// Reading raw[5] needs at least six blocks. The base handling runs first, then 16-bit
        /// words are read BigEndian and floats MidBigEndian, each at the block and offset
        /// Translate() writes back.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            // Циферблат 0 ============================================================================================
            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);

            // Циферблат 2 ============================================================================================
            StartingFrequencyDerivative = Translator.ToFloat(raw[2],  9, Endianness.MidBigEndian);

            // Циферблат 5 ============================================================================================
            ReversionFactor             = Translator.ToFloat(raw[5],  5, Endianness.MidBigEndian);

            // Циферблат 4 ============================================================================================
            MinimumActionVoltage        = Translator.ToFloat(raw[4], 13, Endianness.MidBigEndian);

            // Циферблат 5 ============================================================================================
            MinimumActionCurrent        = Translator.ToFloat(raw[5],  1, Endianness.MidBigEndian);

            // Циферблат 2 ============================================================================================
            ActionTime                  = Translator.ToFloat(raw[2], 13, Endianness.MidBigEndian);

            // Циферблат 3 ============================================================================================
            ResetTime                   = Translator.ToFloat(raw[3],  1, Endianness.MidBigEndian);

            // Циферблат 0 ============================================================================================
            ushort MODE0 = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);

            IsUserVisible       = BitUtils.IsBitSet(MODE0, 0);
            IsEnabled           = BitUtils.IsBitSet(MODE0, 1);
            ActionType          = (ushort)(BitUtils.IsBitSet(MODE0, 2) ? 1 : 0);
            BlockAfterAction    = BitUtils.IsBitSet(MODE0, 3);
            EstimateChoice      = (ushort)(BitUtils.IsBitSet(MODE0, 5) ? 1 : 0);
            // Takes the ActionMode field, subtracts the 1 added on encoding, and passes the result
            // through LimitToRange with bounds 0 and 3. A field value of 2 gives ActionMode 1, and
            // a value of 0 gives -1 before the limit is applied.
            ActionMode          = (ushort)MathUtils.LimitToRange(  BitUtils.TakeBits(MODE0, 13, 15) - 1, 0, 3);
        }

        /// <summary>
        /// Starts from Cloner.DeepClone(Basis), or from CreateNewBasis() when Basis is null. It
        /// overwrites only the mapped offsets, so the remaining bytes come from that starting list.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> point = Basis == null ? CreateNewBasis() : Cloner.DeepClone(Basis);

            Translator.InsertUInt16(ModuleIdentificator, point[0],      1, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIdentificator, point[0],    3, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIndex, point[0],            5, Endianness.BigEndian);

            Translator.InsertFloat(StartingFrequencyDerivative, point[2],   9, Endianness.MidBigEndian);

            Translator.InsertFloat(ReversionFactor, point[5],           5, Endianness.MidBigEndian);
            Translator.InsertFloat(MinimumActionVoltage, point[4],      13, Endianness.MidBigEndian);
            Translator.InsertFloat(MinimumActionCurrent, point[5],      1, Endianness.MidBigEndian);

            Translator.InsertFloat(ActionTime, point[2],                13, Endianness.MidBigEndian);

            Translator.InsertFloat(ResetTime, point[3],                 1, Endianness.MidBigEndian);

            // Reads back the existing mode word so that bits this class does not map keep the
            // starting list's values.
            ushort MODE0 = Translator.ToUInt16(point[0], 7, Endianness.BigEndian);
            BitUtils.ToggleBit(ref MODE0, 0, IsUserVisible);
            BitUtils.ToggleBit(ref MODE0, 1, IsEnabled);
            BitUtils.ToggleBit(ref MODE0, 2, ActionType > 0);
            BitUtils.ToggleBit(ref MODE0, 3, BlockAfterAction);

            BitUtils.ToggleBit(ref MODE0, 5, EstimateChoice > 0);
            // (ActionMode + 1) & 0x3 keeps the value to two bits before shifting it to bit 13.
            // ActionMode 1 gives 2, which is 0x4000, and ActionMode 3 gives 4 & 3 = 0.
            BitUtils.CopyBits(ref MODE0, (ushort)(((ActionMode + 1) & 0x3) << 13), 13, 2);

            // The mode word is inserted last, after every bit edit on the local copy.
            Translator.InsertUInt16(MODE0, point[0], 7, Endianness.BigEndian);

            return point;
        }
    }

    /// <summary>
    /// Module for function number 31. Block 0 has the same layout as in IDE_81R1. It puts
    /// StartingFrequencyGrowth at block 2 offset 9 and TimeFrequencyChangeWindow at block 3 offset
    /// 5, and has no reversion factor.
    /// </summary>
    public class IDE_81R2: SafetyModuleBase
    {
        private int estimateChoice;
        private int actionMode;
        private float startingFrequencyGrowth;
        /// <summary>
        /// Block 3 offset 5, which IDE_81R1 leaves unmapped. ResetTime shares block 3 at offset 1.
        /// </summary>
        private float timeFrequencyChangeWindow;
        private float minimumActionVoltage;
        private float minimumActionCurrent;
        private float actionTime;
        private float resetTime;
        private bool blockAfterAction;

        public int EstimateChoice
        {
            get => estimateChoice;
            set => SetProperty(ref estimateChoice, value, nameof(EstimateChoice));
        }
        public int ActionMode
        {
            get => actionMode;
            set => SetProperty(ref actionMode, value, nameof(ActionMode));
        }
        public float StartingFrequencyGrowth
        {
            get => startingFrequencyGrowth;
            set => SetProperty(ref startingFrequencyGrowth, value, nameof(StartingFrequencyGrowth));
        }
        public float TimeFrequencyChangeWindow
        {
            get => timeFrequencyChangeWindow;
            set => SetProperty(ref timeFrequencyChangeWindow, value, nameof(TimeFrequencyChangeWindow));
        }
        public float MinimumActionVoltage
        {
            get => minimumActionVoltage;
            set => SetProperty(ref minimumActionVoltage, value, nameof(MinimumActionVoltage));
        }
        public float MinimumActionCurrent
        {
            get => minimumActionCurrent;
            set => SetProperty(ref minimumActionCurrent, value, nameof(MinimumActionCurrent));
        }
        public float ActionTime
        {
            get => actionTime;
            set => SetProperty(ref actionTime, value, nameof(ActionTime));
        }
        public float ResetTime
        {
            get => resetTime;
            set => SetProperty(ref resetTime, value, nameof(ResetTime));
        }
        public bool BlockAfterAction
        {
            get => blockAfterAction;
            set => SetProperty(ref blockAfterAction, value, nameof(BlockAfterAction));
        }

        /// <summary>
        /// Sets function number 31 for a new instance. Translate(raw) replaces it with the value at
        /// block 0 offset 3.
        /// </summary>
        public IDE_81R2() : base()
        {
            FunctionIdentificator = 31;
        }

        /// <summary>
        /// Uses the same byte orders and shared offsets as IDE_81R1.Translate(raw). Reading raw[5]
        /// needs at least six blocks.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            // Циферблат 0 ============================================================================================
            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);

            // Циферблат 2 ============================================================================================
            StartingFrequencyGrowth = Translator.ToFloat(raw[2], 9, Endianness.MidBigEndian);

            // Циферблат 3 ============================================================================================
            TimeFrequencyChangeWindow   = Translator.ToFloat(raw[3], 5, Endianness.MidBigEndian);

            // Циферблат 4 ============================================================================================
            MinimumActionVoltage        = Translator.ToFloat(raw[4], 13, Endianness.MidBigEndian);

            // Циферблат 5 ============================================================================================
            MinimumActionCurrent        = Translator.ToFloat(raw[5], 1, Endianness.MidBigEndian);

            // Циферблат 2 ============================================================================================
            ActionTime                  = Translator.ToFloat(raw[2], 13, Endianness.MidBigEndian);

            // Циферблат 3 ============================================================================================
            ResetTime                   = Translator.ToFloat(raw[3], 1, Endianness.MidBigEndian);

            // Циферблат 0 ============================================================================================
            ushort MODE0 = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);

            IsUserVisible       = BitUtils.IsBitSet(MODE0, 0);
            IsEnabled           = BitUtils.IsBitSet(MODE0, 1);
            ActionType          = (ushort)(BitUtils.IsBitSet(MODE0, 2) ? 1 : 0);
            BlockAfterAction    = BitUtils.IsBitSet(MODE0, 3);

            // A set bit gives 1 and a clear bit gives 0, so EstimateChoice decodes only to those
            // two values.
            EstimateChoice      = (ushort)(BitUtils.IsBitSet(MODE0, 5) ? 1 : 0);

            // Uses the same +1 offset and 0 to 3 limit as IDE_81R1. A field value of 3 decodes to
            // ActionMode 2.
            ActionMode          = (ushort)MathUtils.LimitToRange(BitUtils.TakeBits(MODE0, 13, 15) - 1, 0, 3);
        }

        /// <summary>
        /// Mirrors Translate(raw): each property goes back to the block, offset and byte order it
        /// was read from, on a clone of Basis or a new basis.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> point = Basis == null ? CreateNewBasis() : Cloner.DeepClone(Basis);

            Translator.InsertUInt16(ModuleIdentificator, point[0], 1, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIdentificator, point[0], 3, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIndex, point[0], 5, Endianness.BigEndian);

            Translator.InsertFloat(StartingFrequencyGrowth, point[2], 9, Endianness.MidBigEndian);

            Translator.InsertFloat(TimeFrequencyChangeWindow, point[3], 5, Endianness.MidBigEndian);

            Translator.InsertFloat(MinimumActionVoltage, point[4], 13, Endianness.MidBigEndian);

            Translator.InsertFloat(MinimumActionCurrent, point[5], 1, Endianness.MidBigEndian);

            Translator.InsertFloat(ActionTime, point[2], 13, Endianness.MidBigEndian);

            Translator.InsertFloat(ResetTime, point[3], 1, Endianness.MidBigEndian);

            // Only bits 0, 1, 2, 3 and 5 and the field at bit 13 change. The other bits keep the
            // starting list's values.
            ushort MODE0 = Translator.ToUInt16(point[0], 7, Endianness.BigEndian);
            BitUtils.ToggleBit(ref MODE0, 0, IsUserVisible);
            BitUtils.ToggleBit(ref MODE0, 1, IsEnabled);
            BitUtils.ToggleBit(ref MODE0, 2, ActionType > 0);
            BitUtils.ToggleBit(ref MODE0, 3, BlockAfterAction);

            BitUtils.ToggleBit(ref MODE0, 5, EstimateChoice > 0);

            // ActionMode 2 is written as 3 at bit 13, which is 0x6000, and Translate(raw) turns
            // that back into 2.
            BitUtils.CopyBits(ref MODE0, (ushort)(((ActionMode + 1) & 0x3) << 13), 13, 2);

            Translator.InsertUInt16(MODE0, point[0], 7, Endianness.BigEndian);

            return point;
        }
    }
}
