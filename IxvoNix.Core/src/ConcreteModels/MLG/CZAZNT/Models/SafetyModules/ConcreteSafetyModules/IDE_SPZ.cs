/*
 * Maps one protection function's settings between a list of raw byte blocks and observable
 * properties, in both directions. Translate(raw) reads the identifiers, an attempt count, two
 * module bindings, eight safety bindings, seven float times and a flag word from fixed offsets.
 * Translate() writes the same fields onto a clone of Basis, or onto CreateNewBasis when Basis is
 * null, so bytes this class does not map keep the values they had in that starting data.
 * SafetyInfos is shared state read only by Translate(raw), so it has to be assigned before
 * decoding for the safety bindings to resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    /// <summary>
    /// The constructor fixes the sizes of both binding lists, and both Translate methods derive
    /// their loop bounds and byte offsets from those counts. Adding an entry therefore moves its
    /// data into further bytes of the blocks.
    /// </summary>
    public class IDE_SPZ : SafetyModuleBase, Interfaces.IUsesSafetyList
    {
        /// <summary>
        /// Stored as a UInt16 at raw[0] offset 11, just before the module binding bytes that start
        /// at offset 13.
        /// </summary>
        private ushort numberOfAttempts;
        public ushort NumberOfAttempts
        {
            get => numberOfAttempts;
            set => SetProperty(ref numberOfAttempts, value);
        }
        /// <summary>
        /// The float settings map as follows: ChangeConfirmationTime to raw[2] offset 9,
        /// BreakInterval_1 to raw[2] offset 13, BreakInterval_2 to 5 to raw[3] offsets 1, 5, 9 and
        /// 13, and BlockTime to raw[4] offset 1.
        /// </summary>
        private float changeConfirmationTime;
        public float ChangeConfirmationTime
        {
            get => changeConfirmationTime;
            set => SetProperty(ref changeConfirmationTime, value);
        }
        private float blockTime;
        public float BlockTime
        {
            get => blockTime;
            set => SetProperty(ref blockTime, value);
        }
        private float breakInterval_1;
        public float BreakInterval_1
        {
            get => breakInterval_1;
            set => SetProperty(ref breakInterval_1, value);
        }
        private float breakInterval_2;
        public float BreakInterval_2
        {
            get => breakInterval_2;
            set => SetProperty(ref breakInterval_2, value);
        }
        private float breakInterval_3;
        public float BreakInterval_3
        {
            get => breakInterval_3;
            set => SetProperty(ref breakInterval_3, value);
        }
        private float breakInterval_4;
        public float BreakInterval_4
        {
            get => breakInterval_4;
            set => SetProperty(ref breakInterval_4, value);
        }
        private float breakInterval_5;
        public float BreakInterval_5
        {
            get => breakInterval_5;
            set => SetProperty(ref breakInterval_5, value);
        }
        /// <summary>
        /// Each flag from here down is one bit of the UInt16 flag word at raw[0] offset 7.
        /// UsePlcConfirmation is bit 4, the three excitement flags are bits 5 to 7, IOver1Blocking
        /// is bit 8, and the six acceleration flags are bits 9 to 14.
        /// </summary>
        private bool usePlcConfirmation;
        public bool UsePlcConfirmation
        {
            get => usePlcConfirmation;
            set => SetProperty(ref usePlcConfirmation, value);
        }
        private bool iOver1Excitement;
        public bool IOver1Excitement
        {
            get => iOver1Excitement;
            set => SetProperty(ref iOver1Excitement, value);
        }
        private bool iOver2Excitement;
        public bool IOver2Excitement
        {
            get => iOver2Excitement;
            set => SetProperty(ref iOver2Excitement, value);
        }
        private bool groundShortCircuitExcitement;
        public bool GroundShortCircuitExcitement
        {
            get => groundShortCircuitExcitement;
            set => SetProperty(ref groundShortCircuitExcitement, value);
        }
        private bool iOver1Blocking;
        public bool IOver1Blocking
        {
            get => iOver1Blocking;
            set => SetProperty(ref iOver1Blocking, value);
        }
        private bool accelerateBeforeFirstShutDown;
        public bool AccelerateBeforeFirstShutDown
        {
            get => accelerateBeforeFirstShutDown;
            set => SetProperty(ref accelerateBeforeFirstShutDown, value);
        }
        private bool accelerateAfterFirstShutDown;
        public bool AccelerateAfterFirstShutDown
        {
            get => accelerateAfterFirstShutDown;
            set => SetProperty(ref accelerateAfterFirstShutDown, value);
        }
        private bool accelerateAfterSecondShutDown;
        public bool AccelerateAfterSecondShutDown
        {
            get => accelerateAfterSecondShutDown;
            set => SetProperty(ref accelerateAfterSecondShutDown, value);
        }
        private bool accelerateAfterThirdShutDown;
        public bool AccelerateAfterThirdShutDown
        {
            get => accelerateAfterThirdShutDown;
            set => SetProperty(ref accelerateAfterThirdShutDown, value);
        }
        private bool accelerateAfterFourthShutDown;
        public bool AccelerateAfterFourthShutDown
        {
            get => accelerateAfterFourthShutDown;
            set => SetProperty(ref accelerateAfterFourthShutDown, value);
        }
        private bool accelerateAfterFifthShutDown;
        public bool AccelerateAfterFifthShutDown
        {
            get => accelerateAfterFifthShutDown;
            set => SetProperty(ref accelerateAfterFifthShutDown, value);
        }

        /// <summary>
        /// Excluded from JSON, so a deserialized instance keeps the two constructor entries until
        /// Translate(raw) fills in their module and level bytes.
        /// </summary>
        private IReadOnlyList<HelperModels.ModuleBinding> modulesBindings;
        [Newtonsoft.Json.JsonIgnore]
        public IReadOnlyList<HelperModels.ModuleBinding> ModulesBindings
        {
            get => modulesBindings;
            set => SetProperty(ref modulesBindings, value);
        }

        /// <summary>
        /// Entry i carries one byte at raw[1] offset 2 + 2 * i. That byte holds the Index of the
        /// bound SafetyModuleShortInfo, or 0 when nothing is bound.
        /// </summary>
        private IReadOnlyList<HelperModels.SafetyModuleBinding> safetyBindings;
        [Newtonsoft.Json.JsonIgnore]
        public IReadOnlyList<HelperModels.SafetyModuleBinding> SafetyBindings
        {
            get => safetyBindings;
            set => SetProperty(ref safetyBindings, value);
        }

        /// <summary>
        /// Lookup table for SafetyBindings: Translate(raw) matches each stored byte against Index
        /// here. When this list is null or has no matching entry, that binding's BindedModule
        /// becomes null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IReadOnlyList<HelperModels.SafetyModuleShortInfo> SafetyInfos { get; set; }
        
        /// <summary>
        /// Newtonsoft uses this constructor, so a deserialized instance also gets the default
        /// FunctionIdentificator and both binding lists. Translate(raw) later overwrites
        /// FunctionIdentificator with the value read from the data.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public IDE_SPZ() 
        {
            FunctionIdentificator = 41;
            ModulesBindings = new List<HelperModels.ModuleBinding>()
            {
                new HelperModels.ModuleBinding("SPZ_ON (SP)"),
                new HelperModels.ModuleBinding("SPZ_P (SP)")
            }.AsReadOnly();
            SafetyBindings = new List<HelperModels.SafetyModuleBinding>
            {
                new HelperModels.SafetyModuleBinding("Zabezp. przysp. PDZ"),
                new HelperModels.SafetyModuleBinding("Pobudzenie od I>1"),
                new HelperModels.SafetyModuleBinding("Pobudzenie od I>2"),
                new HelperModels.SafetyModuleBinding("Pobudzenie od Io1"),
                new HelperModels.SafetyModuleBinding("Pobudzenie od Io2"),
                new HelperModels.SafetyModuleBinding("Pobudzenie od Io3"),
                new HelperModels.SafetyModuleBinding("Pobudzenie od Yo"),
                new HelperModels.SafetyModuleBinding("Blokowanie od I>1"),
            }.AsReadOnly();
        }

        /// <summary>
        /// Decodes the blocks into properties; raw must hold at least five blocks, indices 0 to 4.
        /// base.Translate runs first, and every field here is then read from raw, so these values
        /// replace any that the base set for the same properties.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);
            ModuleIdentificator = global::Common.Library.Translator.ToUInt16(raw[0], 1);
            FunctionIdentificator = global::Common.Library.Translator.ToUInt16(raw[0], 3);
            FunctionIndex = global::Common.Library.Translator.ToUInt16(raw[0], 5);
            NumberOfAttempts = global::Common.Library.Translator.ToUInt16(raw[0], 11);
            // Binding k uses i = 13 + 2k, block (i - 13) / 8 and byte i % 16, with its level in
            // the following byte. For k = 0 that gives raw[0][13] for the module and raw[0][14]
            // for the level.
            for (int i = 13; i < ModulesBindings.Count * 2 + 13; i += 2)
            {
                ModulesBindings[(i - 13) / 2].SafetyModule = raw[(i - 13) / 8][i % 16];
                ModulesBindings[(i - 13) / 2].SafetyLevel = raw[(i - 13) / 8][i % 16 + 1];
            }
            global::Common.Library.ForEach.Indexed(SafetyBindings,
                (binding, i) =>
                {
                    // For i = 3 this reads raw[1][8]. The byte value is then matched against the
                    // Index of each entry in SafetyInfos.
                    int indexFromData = raw[1][2 + 2 * i];
                    binding.BindedModule = SafetyInfos?.FirstOrDefault(sft => sft.Index == indexFromData);
                });
            ChangeConfirmationTime = global::Common.Library.Translator.ToFloat(raw[2], 9);
            BreakInterval_1 = global::Common.Library.Translator.ToFloat(raw[2], 13);
            BreakInterval_2 = global::Common.Library.Translator.ToFloat(raw[3], 1);
            BreakInterval_3 = global::Common.Library.Translator.ToFloat(raw[3], 5);
            BreakInterval_4 = global::Common.Library.Translator.ToFloat(raw[3], 9);
            BreakInterval_5 = global::Common.Library.Translator.ToFloat(raw[3], 13);
            BlockTime = global::Common.Library.Translator.ToFloat(raw[4], 1);
            // The flag word at raw[0] offset 7 is read whole, but bits 2, 3 and 15 are not mapped
            // to any property.
            var temp = global::Common.Library.Translator.ToUInt16(raw[0], 7);
            IsUserVisible = global::Common.Library.BitUtils.IsBitSet(temp, 0);
            IsEnabled = global::Common.Library.BitUtils.IsBitSet(temp, 1);
            UsePlcConfirmation = global::Common.Library.BitUtils.IsBitSet(temp, 4);
            IOver1Excitement = global::Common.Library.BitUtils.IsBitSet(temp, 5);
            IOver2Excitement = global::Common.Library.BitUtils.IsBitSet(temp, 6);
            GroundShortCircuitExcitement = global::Common.Library.BitUtils.IsBitSet(temp, 7);
            IOver1Blocking = global::Common.Library.BitUtils.IsBitSet(temp, 8);
            AccelerateBeforeFirstShutDown = global::Common.Library.BitUtils.IsBitSet(temp, 9);
            AccelerateAfterFirstShutDown = global::Common.Library.BitUtils.IsBitSet(temp, 10);
            AccelerateAfterSecondShutDown = global::Common.Library.BitUtils.IsBitSet(temp, 11);
            AccelerateAfterThirdShutDown = global::Common.Library.BitUtils.IsBitSet(temp, 12);
            AccelerateAfterFourthShutDown = global::Common.Library.BitUtils.IsBitSet(temp, 13);
            AccelerateAfterFifthShutDown = global::Common.Library.BitUtils.IsBitSet(temp, 14);
        }
        
        /// <summary>
        /// Encodes the properties into a block list. It starts from Basis through Cloner.DeepClone,
        /// or from CreateNewBasis when Basis is null, and every offset not written below keeps the
        /// value it had in that starting data.
        /// </summary>
        public override List<byte[]> Translate()
        {
            var res = Basis == null ? CreateNewBasis() : global::Common.Library.Cloner.DeepClone(Basis);
            global::Common.Library.Translator.InsertUInt16(ModuleIdentificator, res[0], 1);
            global::Common.Library.Translator.InsertUInt16(FunctionIdentificator, res[0], 3);
            global::Common.Library.Translator.InsertUInt16(FunctionIndex, res[0], 5);
            global::Common.Library.Translator.InsertUInt16(NumberOfAttempts, res[0], 11);
            // Uses the same index arithmetic as Translate(raw), so the module and level bytes land
            // where the decoder reads them.
            for (int i = 13; i < ModulesBindings.Count * 2 + 13; i += 2)
            {
                res[(i - 13) / 8][i % 16] = ModulesBindings[(i - 13) / 2].SafetyModule;
                res[(i - 13) / 8][i % 16 + 1] = ModulesBindings[(i - 13) / 2].SafetyLevel;
            }
            global::Common.Library.ForEach.Indexed(SafetyBindings,
                (binding, i) =>
                {
                    // A binding with no BindedModule writes 0. Convert.ToByte throws
                    // OverflowException when Index lies outside 0 to 255.
                    res[1][2 + 2 * i] = Convert.ToByte(binding.BindedModule?.Index ?? 0);
                });
            // BlockTime is written in a different order than it is read, but no two of these
            // offsets overlap, so the order has no effect on the result.
            global::Common.Library.Translator.InsertFloat(ChangeConfirmationTime, res[2], 9);
            global::Common.Library.Translator.InsertFloat(BlockTime, res[4], 1);
            global::Common.Library.Translator.InsertFloat(BreakInterval_1, res[2], 13);
            global::Common.Library.Translator.InsertFloat(BreakInterval_2, res[3], 1);
            global::Common.Library.Translator.InsertFloat(BreakInterval_3, res[3], 5);
            global::Common.Library.Translator.InsertFloat(BreakInterval_4, res[3], 9);
            global::Common.Library.Translator.InsertFloat(BreakInterval_5, res[3], 13);
            // The flag word is read back from the starting data, and only bits 0, 1 and 4 to 14
            // are passed to ToggleBit, so bits 2, 3 and 15 keep their prior values. The word only
            // reaches res once it is inserted again after the last toggle.
            var temp = global::Common.Library.Translator.ToUInt16(res[0], 7);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 0, IsUserVisible);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 1, IsEnabled);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 4, UsePlcConfirmation);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 5, IOver1Excitement);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 6, IOver2Excitement);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 7, GroundShortCircuitExcitement);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 8, IOver1Blocking);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 9, AccelerateBeforeFirstShutDown);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 10, AccelerateAfterFirstShutDown);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 11, AccelerateAfterSecondShutDown);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 12, AccelerateAfterThirdShutDown);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 13, AccelerateAfterFourthShutDown);
            global::Common.Library.BitUtils.ToggleBit(ref temp, 14, AccelerateAfterFifthShutDown);
            global::Common.Library.Translator.InsertUInt16(temp, res[0], 7);
            return res;
        }
    }
}
