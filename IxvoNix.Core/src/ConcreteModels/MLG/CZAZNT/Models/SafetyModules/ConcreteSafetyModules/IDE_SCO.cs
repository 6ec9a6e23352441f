/*
 * Converts another safety module between raw byte blocks and bindable properties, in both
 * directions, using the same basis and flags-word pattern. Besides floats and flag bits it also
 * maps a linked safety module, found by index in SafetyInfos, and two input/output trigger
 * bindings. Those bindings store their module number offset by 8. Two time values are stored
 * divided by 10. SafetyInfos has to be assigned before Translate(raw) runs; otherwise the linked
 * module stays unresolved.
 */
using Common.Library;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    /// <summary>
    /// The implemented interface supplies SafetyInfos, the list used to turn a stored index into a
    /// linked module.
    /// </summary>
    public class IDE_SCO : SafetyModuleBase, IUsesSafetyList
    {
        #region Private fields

        private float startingFrequency;
        private float blockingVoltage;
        private float stabilizationTimeout;
        private float autoRunTime;
        private float reversionFactor;
        private SafetyModuleBinding safetyBinding;

        /// <summary>
        /// Each track is a single raw byte in block 2, at offsets 4, 6 and 8, copied unchanged in
        /// both directions.
        /// </summary>
        private byte analogTrackOne;
        private byte analogTrackTwo;
        private byte analogTrackThree;
        /// <summary>
        /// Module and track are stored as two adjacent bytes in block 0: bytes 13 and 14 for this
        /// signal, 15 and 16 for the next.
        /// </summary>
        private InputOutputBinding scoTriggerSignal;
        private InputOutputBinding spzAfterSCOTriggerSignal;

        private bool triggerSCOFromPlcOrIO;
        private bool triggerSCOFromFunction;
        private bool triggerSPZAfterSCOFromEmbeddedFunction;
        private bool triggerSPZAfterSCOFromFunction;
        private bool triggerSPZAfterSCOFromPlcOrIO;

        #endregion

        #region Public properties

        public float StartingFrequency { get => startingFrequency; set => SetProperty(ref startingFrequency, value); }
        public float BlockingVoltage { get => blockingVoltage; set => SetProperty(ref blockingVoltage, value); }
        public float StabilizationTimeout { get => stabilizationTimeout; set => SetProperty(ref stabilizationTimeout, value); }
        public float AutoRunTime { get => autoRunTime; set => SetProperty(ref autoRunTime, value); }
        public float ReversionFactor { get => reversionFactor; set => SetProperty(ref reversionFactor, value); }
        public SafetyModuleBinding SafetyBinding { get => safetyBinding; set => SetProperty(ref safetyBinding, value); }

        public byte AnalogTrackOne { get => analogTrackOne; set => SetProperty(ref analogTrackOne, value); }
        public byte AnalogTrackTwo { get => analogTrackTwo; set => SetProperty(ref analogTrackTwo, value); }
        public byte AnalogTrackThree { get => analogTrackThree; set => SetProperty(ref analogTrackThree, value); }
        public InputOutputBinding SCOTriggerSignal { get => scoTriggerSignal; set => SetProperty(ref scoTriggerSignal, value); }
        public InputOutputBinding SPZAfterSCOTriggerSignal { get => spzAfterSCOTriggerSignal; set => SetProperty(ref spzAfterSCOTriggerSignal, value); }

        public bool TriggerSCOFromPlcOrIO { get => triggerSCOFromPlcOrIO; set => SetProperty(ref triggerSCOFromPlcOrIO, value); }
        public bool TriggerSCOFromFunction { get => triggerSCOFromFunction; set => SetProperty(ref triggerSCOFromFunction, value); }
        public bool TriggerSPZAfterSCOFromEmbeddedFunction { get => triggerSPZAfterSCOFromEmbeddedFunction; set => SetProperty(ref triggerSPZAfterSCOFromEmbeddedFunction, value); }
        public bool TriggerSPZAfterSCOFromFunction { get => triggerSPZAfterSCOFromFunction; set => SetProperty(ref triggerSPZAfterSCOFromFunction, value); }
        public bool TriggerSPZAfterSCOFromPlcOrIO { get => triggerSPZAfterSCOFromPlcOrIO; set => SetProperty(ref triggerSPZAfterSCOFromPlcOrIO, value); }

        /// <summary>
        /// Left out of Newtonsoft.Json serialization, so after deserializing it must be set again
        /// before Translate(raw) can resolve SafetyBinding.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<SafetyModuleShortInfo> SafetyInfos { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the three binding objects, each with a fixed label, so that Translate(raw) can
        /// write into them without null checks.
        /// </summary>
        public IDE_SCO()
        {
            FunctionIdentificator = 42;
            SafetyBinding = new SafetyModuleBinding("Zabezpieczenie nadczęstotliwościowe pobudzające");
            SCOTriggerSignal = new InputOutputBinding("Pobudzenie SCO_P(SP)");
            SPZAfterSCOTriggerSignal = new InputOutputBinding("Pobudzenie SPZ_po_SCO(SP)");
        }

        #endregion

        #region Public methotds

        /// <summary>
        /// Reads block 0 bytes 1 to 16, block 2 bytes 2 to 8, and floats in blocks 4 and 5 up to
        /// byte 16; shorter blocks will not fit these offsets.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);
            // Stored in tenths: a raw 1.5 becomes 15. Translate() divides by 10 to reverse this.
            StabilizationTimeout = 10 * Translator.ToFloat(raw[4], 5, Endianness.BigEndian);
            AutoRunTime = 10 * Translator.ToFloat(raw[4], 9, Endianness.BigEndian);
            StartingFrequency = Translator.ToFloat(raw[4], 13, Endianness.BigEndian);
            BlockingVoltage = Translator.ToFloat(raw[5], 1, Endianness.BigEndian);
            ReversionFactor = Translator.ToFloat(raw[5], 5, Endianness.BigEndian);

            ushort flags = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
            IsUserVisible = BitUtils.IsBitSet(flags, 0);
            IsEnabled = BitUtils.IsBitSet(flags, 1);
            TriggerSCOFromPlcOrIO = BitUtils.IsBitSet(flags, 4);
            TriggerSCOFromFunction = BitUtils.IsBitSet(flags, 5);
            TriggerSPZAfterSCOFromEmbeddedFunction = BitUtils.IsBitSet(flags, 6);
            TriggerSPZAfterSCOFromFunction = BitUtils.IsBitSet(flags, 7);
            TriggerSPZAfterSCOFromPlcOrIO = BitUtils.IsBitSet(flags, 8);

            // If no entry has this index, or SafetyInfos is null, BindedModule becomes null.
            int safetyIndexFromData = raw[2][2];
            SafetyBinding.BindedModule = SafetyInfos?.FirstOrDefault(sft => sft.Index == safetyIndexFromData);

            // Removes the stored offset of 8: a raw 12 gives module 4, and a raw 0 to 7 goes below
            // zero and is limited to 0.
            SCOTriggerSignal.Module = (byte)(raw[0][13] - 8).LimitToRange(0, 255);
            SCOTriggerSignal.Track = raw[0][14];
            SPZAfterSCOTriggerSignal.Module = (byte)(raw[0][15] - 8).LimitToRange(0, 255);
            SPZAfterSCOTriggerSignal.Track = raw[0][16];

            AnalogTrackOne = raw[2][4];
            AnalogTrackTwo = raw[2][6];
            AnalogTrackThree = raw[2][8];
        }

        public override List<byte[]> Translate()
        {
            // Starts from Basis or a new basis, as in the loading path, so unmapped bytes carry
            // over.
            List<byte[]> safetyDataArray = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            Translator.InsertUInt16(ModuleIdentificator, safetyDataArray[0], 1, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIdentificator, safetyDataArray[0], 3, Endianness.BigEndian);
            Translator.InsertUInt16(FunctionIndex, safetyDataArray[0], 5, Endianness.BigEndian);
            Translator.InsertFloat(StabilizationTimeout / 10, safetyDataArray[4], 5, Endianness.BigEndian);
            Translator.InsertFloat(AutoRunTime / 10, safetyDataArray[4], 9, Endianness.BigEndian);
            Translator.InsertFloat(StartingFrequency, safetyDataArray[4], 13, Endianness.BigEndian);
            Translator.InsertFloat(BlockingVoltage, safetyDataArray[5], 1, Endianness.BigEndian);
            Translator.InsertFloat(ReversionFactor, safetyDataArray[5], 5, Endianness.BigEndian);

            // Bits 2, 3 and 9 to 15 are not touched here, so they keep their values from the
            // starting list.
            ushort flags = Translator.ToUInt16(safetyDataArray[0], 7, Endianness.BigEndian);
            BitUtils.ToggleBit(ref flags, 0, IsUserVisible);
            BitUtils.ToggleBit(ref flags, 1, IsEnabled);
            BitUtils.ToggleBit(ref flags, 4, TriggerSCOFromPlcOrIO);
            BitUtils.ToggleBit(ref flags, 5, TriggerSCOFromFunction);
            BitUtils.ToggleBit(ref flags, 6, TriggerSPZAfterSCOFromEmbeddedFunction);
            BitUtils.ToggleBit(ref flags, 7, TriggerSPZAfterSCOFromFunction);
            BitUtils.ToggleBit(ref flags, 8, TriggerSPZAfterSCOFromPlcOrIO);
            Translator.InsertUInt16(flags, safetyDataArray[0], 7, Endianness.BigEndian);

            // An unbound module is saved as index 0. Convert.ToByte throws an OverflowException
            // for an index above 255.
            safetyDataArray[2][2] = Convert.ToByte(SafetyBinding.BindedModule?.Index ?? 0);

            // Module 0 is written as 0 rather than 8, so an unassigned signal stays 0; module 4 is
            // written as 12. Raw values 1 to 7 load as 0 and are therefore saved as 0.
            safetyDataArray[0][13] = SCOTriggerSignal.Module > 0 ? ((byte)(SCOTriggerSignal.Module + 8).LimitToRange(0, 255)) : (byte)0;
            safetyDataArray[0][14] = SCOTriggerSignal.Track;
            safetyDataArray[0][15] = SPZAfterSCOTriggerSignal.Module > 0 ? ((byte)(SPZAfterSCOTriggerSignal.Module + 8).LimitToRange(0, 255)) : (byte)0;
            safetyDataArray[0][16] = SPZAfterSCOTriggerSignal.Track;

            // Copied back to the same offsets they were read from in Translate(raw).
            safetyDataArray[2][4] = AnalogTrackOne;
            safetyDataArray[2][6] = AnalogTrackTwo;
            safetyDataArray[2][8] = AnalogTrackThree;

            return safetyDataArray;
        }

        #endregion
    }

}
