/*
 * Converts a safety module between its editable properties and a list of raw byte records, in both
 * directions. Translate(raw) reads identifiers, timing values, a flag word, four track input
 * bindings and four safety module references from fixed offsets. Translate() writes the same
 * values back at the same offsets. Safety bindings hold stored indexes that are resolved against
 * SafetyInfos, so SafetyInfos has to be filled before raw data is read.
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
    public class IDE_ZS : SafetyModuleBase, IUsesSafetyList
    {
        #region fields
        private int fieldType;
        private float triggerTime;
        private float firstLevelDelayTime;
        private float secondLevelDelayTime;
        /// <summary>
        /// Starts true and is only replaced by flag bit 3 when raw data is read.
        /// </summary>
        private bool blockAfterAction = true;

        private List<InputOutputBinding> trackModuleBindings;
        private List<SafetyModuleBinding> safetyModuleBindings;
        #endregion

        #region properties
        public int FieldType
        {
            get => fieldType;
            set => SetProperty(ref fieldType, value);
        }

        public float TriggerTime
        {
            get => triggerTime;
            set => SetProperty(ref triggerTime, value);
        }

        public float FirstLevelDelayTime
        {
            get => firstLevelDelayTime;
            set => SetProperty(ref firstLevelDelayTime, value);
        }

        public float SecondLevelDelayTime
        {
            get => secondLevelDelayTime;
            set => SetProperty(ref secondLevelDelayTime, value);
        }

        public List<InputOutputBinding> TrackModuleBindings
        {
            get => trackModuleBindings;
            set => SetProperty(ref trackModuleBindings, value);
        }

        public List<SafetyModuleBinding> SafetyModuleBindings
        {
            get => safetyModuleBindings;
            set => SetProperty(ref safetyModuleBindings, value);
        }
        public bool BlockAfterAction
        {
            get => blockAfterAction;
            set => SetProperty(ref blockAfterAction, value);
        }

        /// <summary>
        /// Not serialized; it is the lookup table used to turn stored indexes into bound modules.
        /// </summary>
        [JsonIgnore] public IReadOnlyList<SafetyModuleShortInfo> SafetyInfos { get; set; }
        #endregion

        #region constructors
        public IDE_ZS()
        {
            // This default identifier is overwritten by the value read from raw data.
            FunctionIdentificator = 49;

            // Four empty bindings, one for each two-byte slot in record 2, starting at offset 2.
            SafetyModuleBindings = Enumerable.Range(0, 4).Select(x => new SafetyModuleBinding("")).ToList();
            // List order fixes the byte position: entry i uses offsets 9+2i (module) and 10+2i
            // (track) of record 0, so the last entry uses 15 and 16.
            TrackModuleBindings = new List<InputOutputBinding>()
            {
                new InputOutputBinding("Pobudzenie ZS od sekcji własnej"),
                new InputOutputBinding("Pobudzenie ZS od łącznika szyn"),
                new InputOutputBinding("Pobudzenie ZS od sekcji I"),
                new InputOutputBinding("Pobudzenie ZS od sekcji II"),
            };
        }
        #endregion

        #region methods    
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            ModuleIdentificator = raw[0].ToUInt16(1);
            FunctionIdentificator = raw[0].ToUInt16(3);
            FunctionIndex = raw[0].ToUInt16(5);

            TriggerTime = raw[2].ToFloat(9);
            FirstLevelDelayTime = raw[2].ToFloat(13);
            SecondLevelDelayTime = raw[3].ToFloat(1);

            var flags = raw[0].ToUInt16(7);
            IsUserVisible = flags.IsBitSet(0);
            IsEnabled = flags.IsBitSet(1);
            ActionType = (ushort)(flags.IsBitSet(2) ? 1 : 0);
            BlockAfterAction = flags.IsBitSet(3);
            // The top two bits minus one, so stored values 0..3 become -1..2; for example, flags
            // 0x8000 give 2 - 1 = 1.
            FieldType = ((flags >> 14) & 0b11) - 1;

            for (int i = 0; i < TrackModuleBindings.Count; i++)
            {
                // Stored module numbers are shifted by 8, so 8 is subtracted here; the write side
                // adds it back.
                TrackModuleBindings[i].Module = (byte)(raw[0][9 + 2 * i] - 8).LimitToRange(0, 255);
                TrackModuleBindings[i].Track = raw[0][9 + 2 * i + 1];
            }

            SafetyModuleBindings.Indexed((binding, i) =>
            {
                var indexFromData = raw[2][2 + 2 * i];
                // An index with no matching entry leaves the binding at the default from
                // FirstOrDefault.
                binding.BindedModule = SafetyInfos.FirstOrDefault(sft => sft.Index == indexFromData);
            });
        }

        public override List<byte[]> Translate()
        {
            // Writing over a deep copy of Basis keeps every byte this class does not handle;
            // without a Basis, a new one is built.
            List<byte[]> result = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            ModuleIdentificator.InsertUInt16(result[0], 1);
            FunctionIdentificator.InsertUInt16(result[0], 3);
            FunctionIndex.InsertUInt16(result[0], 5);

            TriggerTime.InsertFloat(result[2], 9);
            FirstLevelDelayTime.InsertFloat(result[2], 13);
            SecondLevelDelayTime.InsertFloat(result[3], 1);

            // The flag word is read back from the record, so bits 4 to 13 stay as they were and
            // only bits 0-3 and 14-15 change.
            var flags = result[0].ToUInt16(7);
            flags.ToggleBit(0, IsUserVisible);
            flags.ToggleBit(1, IsEnabled);
            flags.ToggleBit(2, ActionType > 0);
            flags.ToggleBit(3, BlockAfterAction);
            // Reverses the read mapping: FieldType -1 stores 0 and FieldType 2 stores 3.
            flags.CopyBits((ushort)(((FieldType + 1) & 0b11) << 14), 14, 2);
            flags.InsertUInt16(result[0], 7);

            for (int i = 0; i < TrackModuleBindings.Count; i++)
            {
                // Module 0 is written as byte 0 rather than 8, so an unset binding reads back as
                // 0.
                result[0][9 + 2 * i] = (byte)(TrackModuleBindings[i].Module > 0 ? (TrackModuleBindings[i].Module + 8).LimitToRange(0, 255) : 0);
                result[0][9 + 2 * i + 1] = TrackModuleBindings[i].Track;
            }

            SafetyModuleBindings.Indexed((binding, i) =>
            {
                // An unbound slot writes index 0.
                result[2][2 + 2 * i] = Convert.ToByte(binding.BindedModule?.Index ?? 0);
            });

            return result;
        }
        #endregion
    }
}
