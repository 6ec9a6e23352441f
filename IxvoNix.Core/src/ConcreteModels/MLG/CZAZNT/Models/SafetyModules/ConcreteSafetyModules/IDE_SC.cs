/*
 * Converts one safety module's settings between a list of raw byte blocks and bindable properties,
 * in both directions. Translate(raw) reads identifiers and a packed flags word from block 0 and
 * big-endian floats from blocks 2 to 5. Translate() writes the same values back at the same
 * offsets into a list that starts from Basis or from CreateNewBasis, so bytes this class does not
 * model keep their starting values. Each offset in one method is paired with the same offset in
 * the other; if one is moved alone, a load-and-save round trip no longer gives back the same
 * values.
 */
using Common.Library;
using Newtonsoft.Json;
using System.Collections.Generic;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    /// <summary>
    /// Settings come only from the byte layout below; the class adds no validation or range checks
    /// of its own.
    /// </summary>
    public class IDE_SC : SafetyModuleBase
    {
        #region Private fields

        private bool synchroControl;
        /// <summary>
        /// Only ever 0 or 1 after a load; on save any value above 0 sets bit 5, so 3 is written
        /// back as 1.
        /// </summary>
        private int firstSideLayout;
        private int secondSideLayout;
        /// <summary>
        /// Two-bit field: on save it is masked with 3, so values 0 to 3 round trip and 5 is written
        /// as 1.
        /// </summary>
        private int voltageSynchronizationType;
        /// <summary>
        /// Three-bit field: on save it is masked with 7, so 0 to 7 round trip and 9 is written as
        /// 1.
        /// </summary>
        private int voltageControl;
        private float mximumVoltageDifferenceGreaterThanRef;
        private float maximumVoltageDifferenceLowerThanRef;
        private float maximumFrequecyDifferenceGreaterThanRef;
        private float maximumFrequecyDifferenceLowerThanRef;
        private float maximumPhaseDifference;
        private float lineVoltagePresentMaxiumum;
        private float lineVoltagePresentMinimum;
        private float synchronizationMaximumTime;
        private float enablingAllowedSignalDuration;
        private float reversionFactor;

        #endregion

        #region Public properties

        public bool SynchroControl { get => synchroControl; set => SetProperty(ref synchroControl, value); }
        public int FirstSideLayout { get => firstSideLayout; set => SetProperty(ref firstSideLayout, value); }
        public int SecondSideLayout { get => secondSideLayout; set => SetProperty(ref secondSideLayout, value); }
        public int VoltageSynchronizationType { get => voltageSynchronizationType; set => SetProperty(ref voltageSynchronizationType, value); }
        public int VoltageControl { get => voltageControl; set => SetProperty(ref voltageControl, value); }

        public float MaximumVoltageDifferenceGreaterThanRef { get => mximumVoltageDifferenceGreaterThanRef; set => SetProperty(ref mximumVoltageDifferenceGreaterThanRef, value); }
        public float MaximumVoltageDifferenceLowerThanRef { get => maximumVoltageDifferenceLowerThanRef; set => SetProperty(ref maximumVoltageDifferenceLowerThanRef, value); }
        public float MaximumFrequecyDifferenceGreaterThanRef { get => maximumFrequecyDifferenceGreaterThanRef; set => SetProperty(ref maximumFrequecyDifferenceGreaterThanRef, value); }
        public float MaximumFrequecyDifferenceLowerThanRef { get => maximumFrequecyDifferenceLowerThanRef; set => SetProperty(ref maximumFrequecyDifferenceLowerThanRef, value); }
        public float MaximumPhaseDifference { get => maximumPhaseDifference; set => SetProperty(ref maximumPhaseDifference, value); }

        public float LineVoltagePresentMaxiumum { get => lineVoltagePresentMaxiumum; set => SetProperty(ref lineVoltagePresentMaxiumum, value); }
        public float LineVoltagePresentMinimum { get => lineVoltagePresentMinimum; set => SetProperty(ref lineVoltagePresentMinimum, value); }
        public float SynchronizationMaximumTime { get => synchronizationMaximumTime; set => SetProperty(ref synchronizationMaximumTime, value); }
        public float EnablingAllowedSignalDuration { get => enablingAllowedSignalDuration; set => SetProperty(ref enablingAllowedSignalDuration, value); }
        public float ReversionFactor { get => reversionFactor; set => SetProperty(ref reversionFactor, value); }

        #endregion

        #region Constructors
        /// <summary>
        /// Gives a module built without raw data its function number; Translate(raw) later replaces
        /// it with the value read from block 0.
        /// </summary>
        public IDE_SC()
        {
            FunctionIdentificator = 50;
        }
        #endregion

        #region Public methotds

        /// <summary>
        /// Expects at least six blocks; blocks 2 and 4 need 17 bytes each, because their last float
        /// starts at offset 13 and is 4 bytes long.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            // Runs first, so the identifiers and flags assigned below override anything the base
            // call sets on the same properties.
            base.Translate(raw);
            // Identifier fields in block 0 are big-endian words, as in every other module.
            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);

            MaximumVoltageDifferenceGreaterThanRef = Translator.ToFloat(raw[2], 9, Endianness.BigEndian);
            // This writes through the property, so SetProperty runs and a change
            // notification is raised for this value on load.
            MaximumVoltageDifferenceLowerThanRef = Translator.ToFloat(raw[2], 13, Endianness.BigEndian);
            MaximumFrequecyDifferenceGreaterThanRef = Translator.ToFloat(raw[3], 1, Endianness.BigEndian);
            MaximumFrequecyDifferenceLowerThanRef = Translator.ToFloat(raw[3], 5, Endianness.BigEndian);
            MaximumPhaseDifference = Translator.ToFloat(raw[3], 9, Endianness.BigEndian);

            LineVoltagePresentMaxiumum = Translator.ToFloat(raw[4], 5, Endianness.BigEndian);
            LineVoltagePresentMinimum = Translator.ToFloat(raw[4], 9, Endianness.BigEndian);
            SynchronizationMaximumTime = Translator.ToFloat(raw[4], 13, Endianness.BigEndian);
            EnablingAllowedSignalDuration = Translator.ToFloat(raw[5], 1, Endianness.BigEndian);
            ReversionFactor = Translator.ToFloat(raw[5], 5, Endianness.BigEndian);

            // The flags word is at bytes 7 and 8 of block 0; bits 0 and 1 feed the base-class
            // visibility and enable state, bits 4 to 6 feed single switches, and bit 8 onward
            // holds the two multi-bit fields.
            ushort flags = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
            IsUserVisible = BitUtils.IsBitSet(flags, 0);
            IsEnabled = BitUtils.IsBitSet(flags, 1);
            SynchroControl = BitUtils.IsBitSet(flags, 4);
            // Gives 0 or 1; the ushort cast widens back to the int property.
            FirstSideLayout = (ushort)(BitUtils.IsBitSet(flags, 5) ? 1 : 0);
            SecondSideLayout = (ushort)(BitUtils.IsBitSet(flags, 6) ? 1 : 0);
            // Must pick out the same bit ranges that Translate() fills: two bits at position 8
            // here, and three bits at position 10 for VoltageControl.
            VoltageSynchronizationType = (ushort)BitUtils.TakeBits(flags, 8, 10);
            VoltageControl = (ushort)BitUtils.TakeBits(flags, 10, 13);
        }

        /// <summary>
        /// Builds the outgoing blocks. It starts from Basis when one is set and from CreateNewBasis
        /// otherwise, then overwrites only the offsets used in Translate(raw).
        /// </summary>
        public override List<byte[]> Translate()
        {
            List<byte[]> safetyDataArray = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            Translator.InsertUInt16(ModuleIdentificator, safetyDataArray[0], 1, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIdentificator, safetyDataArray[0], 3, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIndex, safetyDataArray[0], 5, Endianness.BigEndian);

            Translator.InsertFloat(MaximumVoltageDifferenceGreaterThanRef, safetyDataArray[2], 9, Endianness.BigEndian);
            Translator.InsertFloat(maximumVoltageDifferenceLowerThanRef, safetyDataArray[2], 13, Endianness.BigEndian);
            Translator.InsertFloat(MaximumFrequecyDifferenceGreaterThanRef, safetyDataArray[3], 1, Endianness.BigEndian);
            Translator.InsertFloat(MaximumFrequecyDifferenceLowerThanRef, safetyDataArray[3], 5, Endianness.BigEndian);
            Translator.InsertFloat(MaximumPhaseDifference, safetyDataArray[3], 9, Endianness.BigEndian);

            Translator.InsertFloat(LineVoltagePresentMaxiumum, safetyDataArray[4], 5, Endianness.BigEndian);
            Translator.InsertFloat(LineVoltagePresentMinimum, safetyDataArray[4], 9, Endianness.BigEndian);
            Translator.InsertFloat(SynchronizationMaximumTime, safetyDataArray[4], 13, Endianness.BigEndian);
            Translator.InsertFloat(EnablingAllowedSignalDuration, safetyDataArray[5], 1, Endianness.BigEndian);
            Translator.InsertFloat(ReversionFactor, safetyDataArray[5], 5, Endianness.BigEndian);

            // The flags word is read from the starting list before any bits change, so bits 2, 3,
            // 7 and 13 to 15 keep their starting values.
            ushort flags = Translator.ToUInt16(safetyDataArray[0], 7, Endianness.BigEndian);
            BitUtils.ToggleBit(ref flags, 0, IsUserVisible);
            BitUtils.ToggleBit(ref flags, 1, IsEnabled);
            BitUtils.ToggleBit(ref flags, 4, SynchroControl);
            BitUtils.ToggleBit(ref flags, 5, FirstSideLayout > 0);
            BitUtils.ToggleBit(ref flags, 6, SecondSideLayout > 0);
            // Example: VoltageSynchronizationType 2 gives (2 & 3) << 8 = 0x0200, and
            // VoltageControl 5 gives (5 & 7) << 10 = 0x1400, each placed into its own bit range.
            BitUtils.CopyBits(ref flags, (ushort)((VoltageSynchronizationType & 3) << 8), 8, 2);
            BitUtils.CopyBits(ref flags, (ushort)((VoltageControl & 7) << 10), 10, 3);

            // Written back only after every bit is set; if this line were moved earlier, the later
            // bit changes would be lost.
            Translator.InsertUInt16(flags, safetyDataArray[0], 7, Endianness.BigEndian);
            return safetyDataArray;
        }

        #endregion
    }
}
