/*
 * Converts a ground-fault safety function between raw byte blocks and properties, including links
 * to two other safety modules. Translate(raw) reads two module indices from block 0 and resolves
 * each one against SafetyInfos, so SafetyInfos must be assigned before decoding or the links stay
 * empty. Translate() writes each linked module's Index back, or 0 when a link is empty. Float
 * settings sit in blocks 2, 3 and 5, and six flags share the 16-bit word at block 0, offset 7.
 * Encoding starts from a copy of Basis or a new basis, so unmodeled bytes are carried over.
 */
using Common.Library;
using Newtonsoft.Json;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.HelperModels;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    public class IDE_ISO : SafetyModuleBase, IUsesSafetyList
    {
        public IDE_ISO()
        {
            // The bindings are created once as a read-only list of two slots. Both codec methods
            // index slots 0 and 1 directly, so any list assigned later needs at least two entries.
            FunctionIdentificator = 51;
            SafetyBindings = new List<SafetyModuleBinding>()
            {
                new SafetyModuleBinding("Zabezp. ziemnozwarciowe Io1_P"),
                new SafetyModuleBinding("Zabezp. ziemnozwarciowe Io2_P")
            }.AsReadOnly();
        }
        private float impulseGroundThreshold;
        private float numberOfImpulsesBoundary;
        private float measurementWindow;
        private float reversionFactor;
        private bool zeroCurrentTrigger;
        /// <summary>
        /// Both flags default to true for a new instance and are replaced by bits 5 and 3 when
        /// decoding.
        /// </summary>
        private bool zeroCurrentEstimateTrigger = true;
        private bool blockAfterAction = true;
        private IReadOnlyList<SafetyModuleBinding> safetyBindings;

        public float ImpulseGroundThreshold { get => impulseGroundThreshold; set => SetProperty(ref impulseGroundThreshold, value); }
        public float NumberOfImpulsesBoundary { get => numberOfImpulsesBoundary; set => SetProperty(ref numberOfImpulsesBoundary, value); }
        public float MeasurementWindow { get => measurementWindow; set => SetProperty(ref measurementWindow, value); }
        public float ReversionFactor { get => reversionFactor; set => SetProperty(ref reversionFactor, value); }
        public bool ZeroCurrentTrigger { get => zeroCurrentTrigger; set => SetProperty(ref zeroCurrentTrigger, value); }
        public bool ZeroCurrentEstimateTrigger { get => zeroCurrentEstimateTrigger; set => SetProperty(ref zeroCurrentEstimateTrigger, value); }
        public bool BlockAfterAction { get => blockAfterAction; set => SetProperty(ref blockAfterAction, value); }
        /// <summary>
        /// Newtonsoft serialization skips the bindings and the lookup list, so saved JSON holds
        /// neither the links nor the lookup entries.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<SafetyModuleBinding> SafetyBindings { get => safetyBindings; set => SetProperty(ref safetyBindings, value); }
        [JsonIgnore]
        public IReadOnlyList<SafetyModuleShortInfo> SafetyInfos { get; set; }


        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            var id = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            ModuleIdentificator = id;
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);
            ushort firstSafetyNumber = Translator.ToUInt16(raw[0], 13, Endianness.BigEndian);
            ushort secondSafetyNumber = Translator.ToUInt16(raw[0], 15, Endianness.BigEndian);
            // An index with no matching entry, or a null SafetyInfos, leaves the binding null. For
            // example, index 7 with no entry of that Index gives null, which Translate() later
            // writes as 0.
            SafetyBindings[0].BindedModule = SafetyInfos?.FirstOrDefault(sft => sft.Index == firstSafetyNumber);
            SafetyBindings[1].BindedModule = SafetyInfos?.FirstOrDefault(sft => sft.Index == secondSafetyNumber);
            ImpulseGroundThreshold = Translator.ToFloat(raw[2], 9, Endianness.Middle);
            NumberOfImpulsesBoundary = Translator.ToFloat(raw[2], 13, Endianness.Middle);
            MeasurementWindow = Translator.ToFloat(raw[3], 1, Endianness.Middle);
            // ReversionFactor is the only setting stored in block 5, at offset 5.
            ReversionFactor = Translator.ToFloat(raw[5], 5, Endianness.Middle);
            ushort bools = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
            IsUserVisible = bools.IsBitSet(0);
            IsEnabled = bools.IsBitSet(1);
            ActionType = (ushort)(bools.IsBitSet(2) ? 1 : 0);
            BlockAfterAction = bools.IsBitSet(3);
            ZeroCurrentTrigger = bools.IsBitSet(4);
            // Bits 4 and 5 are the two trigger flags; other bits above 5 are not read here.
            ZeroCurrentEstimateTrigger = bools.IsBitSet(5);

        }

        public override List<byte[]> Translate()
        {
            // Cloning keeps the stored blocks unchanged and returns independent arrays.
            List<byte[]> ret = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            ret[0].InsertUInt16(ModuleIdentificator, 1, Endianness.BigEndian);
            ret[0].InsertUInt16(FunctionIdentificator, 3, Endianness.BigEndian);
            ret[0].InsertUInt16(FunctionIndex, 5, Endianness.BigEndian);
            // An empty binding is written as index 0, so a link that failed to resolve on decoding
            // is stored as 0 after a round trip.
            ushort firstSafetyNumber = (ushort)(SafetyBindings[0].BindedModule?.Index ?? 0);
            ushort secondSafetyNumber = (ushort)(SafetyBindings[1].BindedModule?.Index ?? 0);
            ret[0].InsertUInt16(firstSafetyNumber, 13, Endianness.BigEndian);
            ret[0].InsertUInt16(secondSafetyNumber, 15, Endianness.BigEndian);
            ret[2].InsertFloat(ImpulseGroundThreshold, 9, Endianness.Middle);
            ret[2].InsertFloat(NumberOfImpulsesBoundary, 13, Endianness.Middle);
            ret[3].InsertFloat(MeasurementWindow, 1, Endianness.Middle);
            ret[5].InsertFloat(ReversionFactor, 5, Endianness.Middle);
            // The flag word is re-read from the copy so bits above 5 keep their stored values.
            ushort bools = ret[0].ToUInt16(7, Endianness.BigEndian);
            bools.ToggleBit(0, IsUserVisible);
            bools.ToggleBit(1, IsEnabled);
            // Any nonzero ActionType sets bit 2 and decodes back as 1.
            bools.ToggleBit(2, ActionType > 0);
            bools.ToggleBit(3, BlockAfterAction);
            bools.ToggleBit(4, ZeroCurrentTrigger);
            bools.ToggleBit(5, ZeroCurrentEstimateTrigger);
            ret[0].InsertUInt16(bools, 7, Endianness.BigEndian);


            return ret;
        }
    }
}
