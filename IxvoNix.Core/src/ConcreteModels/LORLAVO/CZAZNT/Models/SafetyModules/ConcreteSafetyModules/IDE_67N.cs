/*
 * Maps one protection function, function number 8, between a list of raw byte blocks and typed
 * properties. Translate(raw) decodes identifiers, two profile numbers and a mode bit word from
 * block 0, then four-byte floats from blocks 2 to 5, and assigns them through the property
 * setters. Translate() goes the other way. It writes the same properties into
 * Cloner.DeepClone(Basis), or into CreateNewBasis() when Basis is null, so any byte this class
 * does not map comes from that starting list. Each value must keep the same block, offset and byte
 * order in both directions, or a round trip corrupts it.
 */
using Common.Library;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    public class IDE_67N: SafetyModuleBase
    {
        /// <summary>
        /// Stored as bit 5 of the mode word. Any value above 0 encodes as a set bit, and decoding
        /// gives back only 0 or 1.
        /// </summary>
        private ushort criteriumMode;
        /// <summary>
        /// Held in thousandths of the wire value. The wire carries this number divided by 1000, so
        /// the default 2000 goes out as 2.0.
        /// </summary>
        private int startingCurrent = 2000;
        /// <summary>
        /// Defaults like this one last only until Translate(raw) overwrites every mapped property.
        /// </summary>
        private float reversionFactor = 0.98f;
        /// <summary>
        /// Zero-based here but one-based on the wire. Translate(raw) subtracts 1 and Translate()
        /// adds it back.
        /// </summary>
        private ushort dependentTimeProfile;
        private float timeMultiplicatorK2 = 1.0f;
        private float timeMultiplicatorK1 = 0.086f;
        private float alphaParameter = 0.02f;
        private float cFactor = 0.019f;
        /// <summary>
        /// Uses the same one-based offset on the wire as DependentTimeProfile, at block 0 offset
        /// 15.
        /// </summary>
        private ushort vanishTimeProfile;
        private float vanishTime = 1.0f;
        private float vanishTimeMultiplicator = 1.0f;
        private float alphaProfileFactor = 1.0f;
        /// <summary>
        /// Bit 8 of the mode word, the highest bit this class maps.
        /// </summary>
        private bool directionBlockade = true;
        /// <summary>
        /// Carried on the wire as a float and rounded to a whole number when decoded. For example,
        /// 44.6 reads back as 45.
        /// </summary>
        private short maxSensitivityAngle = 1;
        /// <summary>
        /// A float on the wire, like MaxSensitivityAngle. Math.Round rounds halves to even, so 2.5
        /// decodes to 2 and 3.5 to 4.
        /// </summary>
        private ushort minimumStartingVoltage = 1;
        private bool blockAfterAction = true;

        /// <summary>
        /// Every setter routes through the base SetProperty with its own name. Translate(raw)
        /// assigns through these properties rather than the fields, so decoding goes through
        /// SetProperty too.
        /// </summary>
        public ushort CriteriumMode
        {
            get => criteriumMode;
            set => SetProperty(ref criteriumMode, value, nameof(CriteriumMode));
        }
        public int StartingCurrent
        {
            get => startingCurrent;
            set => SetProperty(ref startingCurrent, value, nameof(StartingCurrent));
        }
        public float ReversionFactor
        {
            get => reversionFactor;
            set => SetProperty(ref reversionFactor, value, nameof(ReversionFactor));
        }
        public ushort DependentTimeProfile
        {
            get => dependentTimeProfile;
            set => SetProperty(ref dependentTimeProfile, value, nameof(DependentTimeProfile));
        }
        public float TimeMultiplicatorK2
        {
            get => timeMultiplicatorK2;
            set => SetProperty(ref timeMultiplicatorK2, value, nameof(TimeMultiplicatorK2));
        }
        public float TimeMultiplicatorK1
        {
            get => timeMultiplicatorK1;
            set => SetProperty(ref timeMultiplicatorK1, value, nameof(TimeMultiplicatorK1));
        }
        public float AlphaParameter
        {
            get => alphaParameter;
            set => SetProperty(ref alphaParameter, value, nameof(AlphaParameter));
        }
        public float CFactor
        {
            get => cFactor;
            set => SetProperty(ref cFactor, value, nameof(CFactor));
        }
        public ushort VanishTimeProfile
        {
            get => vanishTimeProfile;
            set => SetProperty(ref vanishTimeProfile, value, nameof(VanishTimeProfile));
        }
        public float VanishTime
        {
            get => vanishTime;
            set => SetProperty(ref vanishTime, value, nameof(VanishTime));
        }
        public float VanishTimeMultiplicator
        {
            get => vanishTimeMultiplicator;
            set => SetProperty(ref vanishTimeMultiplicator, value, nameof(VanishTimeMultiplicator));
        }
        public float AlphaProfileFactor
        {
            get => alphaProfileFactor;
            set => SetProperty(ref alphaProfileFactor, value, nameof(AlphaProfileFactor));
        }
        public bool DirectionBlockade
        {
            get => directionBlockade;
            set => SetProperty(ref directionBlockade, value, nameof(DirectionBlockade));
        }
        public short MaxSensitivityAngle
        {
            get => maxSensitivityAngle;
            set => SetProperty(ref maxSensitivityAngle, value, nameof(MaxSensitivityAngle));
        }
        public ushort MinimumStartingVoltage
        {
            get => minimumStartingVoltage;
            set => SetProperty(ref minimumStartingVoltage, value, nameof(MinimumStartingVoltage));
        }
        public bool BlockAfterAction
        {
            get => blockAfterAction;
            set => SetProperty(ref blockAfterAction, value, nameof(BlockAfterAction));
        }

        /// <summary>
        /// Sets function number 8 for a new instance. Translate(raw) later replaces it with
        /// whatever block 0 holds at offset 3.
        /// </summary>
        public IDE_67N() : base()
        {
            FunctionIdentificator = 8; 
        }

        /// <summary>
        /// Indexing raw[5] needs at least six blocks. The base handling runs first, then each
        /// mapped value is read, with 16-bit words in BigEndian order and floats in MidBigEndian
        /// order.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            // Циферблат 0 ============================================================================================
            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);
            DependentTimeProfile = Translator.ToUInt16(raw[0], 13, Endianness.BigEndian);
            VanishTimeProfile = Translator.ToUInt16(raw[0], 15, Endianness.BigEndian);
            // Shifts the one-based wire numbers to zero-based. In the default unchecked context, a
            // stored 0 wraps to 65535.
            DependentTimeProfile -= 1;
            VanishTimeProfile -= 1;

            // Циферблат 2 ============================================================================================
            float intermediate = Translator.ToFloat(raw[2], 9, Endianness.MidBigEndian) * 1000;
            // Convert.ToInt32 rounds to the nearest integer, halves to even, and throws
            // OverflowException outside the int range. For example, 1.5 on the wire becomes 1500.
            StartingCurrent = Convert.ToInt32(intermediate);

            // Циферблат 5 ============================================================================================
            ReversionFactor = Translator.ToFloat(raw[5], 5, Endianness.MidBigEndian);

            // Циферблат 2 ============================================================================================
            TimeMultiplicatorK2 = Translator.ToFloat(raw[2], 13, Endianness.MidBigEndian);

            // Циферблат 3 ============================================================================================
            TimeMultiplicatorK1 = Translator.ToFloat(raw[3], 1, Endianness.MidBigEndian);
            AlphaParameter      = Translator.ToFloat(raw[3], 5, Endianness.MidBigEndian);
            CFactor             = Translator.ToFloat(raw[3], 9, Endianness.MidBigEndian);
            VanishTime          = Translator.ToFloat(raw[3], 13, Endianness.MidBigEndian);

            // Циферблат 4 ============================================================================================
            VanishTimeMultiplicator     = Translator.ToFloat(raw[4], 1, Endianness.MidBigEndian);
            AlphaProfileFactor          = Translator.ToFloat(raw[4], 5, Endianness.MidBigEndian);
            // Both floats are rounded before the narrowing casts, so any fraction on the wire is
            // dropped in the model.
            MinimumStartingVoltage      = (ushort)Math.Round(Translator.ToFloat(raw[4], 9, Endianness.MidBigEndian));
            MaxSensitivityAngle         = (short)Math.Round(Translator.ToFloat(raw[4], 13, Endianness.MidBigEndian));

            // Циферблат 0 ============================================================================================
            ushort MODE0 = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);

            // Each flag comes from one bit of the mode word at offset 7: bit 0 visible, 1 enabled,
            // 2 action type, 3 block after action, 5 criterium mode, 8 direction blockade. The
            // other bits are not decoded.
            IsUserVisible       = BitUtils.IsBitSet(MODE0, 0);
            IsEnabled           = BitUtils.IsBitSet(MODE0, 1);
            ActionType          = (ushort)(BitUtils.IsBitSet(MODE0, 2) ? 1 : 0);
            BlockAfterAction    = BitUtils.IsBitSet(MODE0, 3);
            CriteriumMode       = (ushort)(BitUtils.IsBitSet(MODE0, 5) ? 1 : 0);
            DirectionBlockade   = BitUtils.IsBitSet(MODE0, 8);
        }

        /// <summary>
        /// Starts from Cloner.DeepClone(Basis) when Basis is set, otherwise from CreateNewBasis().
        /// It overwrites only the mapped offsets, so every other byte comes from that starting
        /// list.
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> point = Basis == null ? CreateNewBasis() : Cloner.DeepClone(Basis);

            Translator.InsertUInt16(ModuleIdentificator, point[0], 1, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIdentificator, point[0], 3, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIndex, point[0], 5, Endianness.BigEndian);
            // Adds back the 1 removed on decoding. The cast keeps the sum in 16 bits, so 65535
            // wraps to 0.
            Translator.InsertUInt16((ushort)(DependentTimeProfile + 1), point[0], 13, Endianness.BigEndian);
            Translator.InsertUInt16((ushort)(VanishTimeProfile + 1), point[0], 15, Endianness.BigEndian);

            // Reads the current mode word first and changes only its mapped bits, so bits 4, 6, 7
            // and 9 to 15 keep the starting list's values.
            ushort MODE0 = Translator.ToUInt16(point[0], 7, Endianness.BigEndian);
            BitUtils.ToggleBit(ref MODE0, 0, IsUserVisible);
            BitUtils.ToggleBit(ref MODE0, 1, IsEnabled);
            // Any nonzero ActionType sets bit 2, so a value of 2 comes back as 1 after a round
            // trip.
            BitUtils.ToggleBit(ref MODE0, 2, ActionType > 0);
            BitUtils.ToggleBit(ref MODE0, 3, BlockAfterAction);
            BitUtils.ToggleBit(ref MODE0, 5, CriteriumMode > 0);
            BitUtils.ToggleBit(ref MODE0, 8, DirectionBlockade);

            Translator.InsertUInt16(MODE0, point[0], 7, Endianness.BigEndian);

            // Dividing by 1000f undoes the scaling in Translate(raw), so 2000 is written as 2.0.
            Translator.InsertFloat(StartingCurrent / 1000f, point[2],   9, Endianness.MidBigEndian);
            Translator.InsertFloat(TimeMultiplicatorK2, point[2],       13, Endianness.MidBigEndian);

            Translator.InsertFloat(TimeMultiplicatorK1, point[3],   1, Endianness.MidBigEndian);
            Translator.InsertFloat(AlphaParameter, point[3],        5, Endianness.MidBigEndian);
            Translator.InsertFloat(CFactor, point[3],               9, Endianness.MidBigEndian);
            Translator.InsertFloat(VanishTime, point[3],            13, Endianness.MidBigEndian);

            Translator.InsertFloat(VanishTimeMultiplicator, point[4],   1, Endianness.MidBigEndian);
            Translator.InsertFloat(AlphaProfileFactor, point[4],        5, Endianness.MidBigEndian);

            Translator.InsertFloat(ReversionFactor, point[5],           5, Endianness.MidBigEndian);

            // The two whole-number properties are widened to float here. All writes in block 4 go
            // to different offsets (1, 5, 9, 13), so their order does not change the result.
            Translator.InsertFloat(MinimumStartingVoltage, point[4],    9, Endianness.MidBigEndian);
            Translator.InsertFloat(MaxSensitivityAngle, point[4],       13, Endianness.MidBigEndian);


            return point;
        }
    }
}
