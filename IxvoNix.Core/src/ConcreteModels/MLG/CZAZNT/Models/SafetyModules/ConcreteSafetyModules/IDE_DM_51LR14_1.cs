/*
 * Converts one safety function between a list of raw byte blocks and editable properties.
 * Translate(raw) decodes the identifiers, a speed-measurement input address, two float settings, a
 * scaled trigger time and a packed flag word. Translate() writes the properties into a deep copy
 * of Basis, or into a new basis when there is none, so bytes the class does not model are carried
 * over unchanged. Block 0 holds the identifiers, input address and flags, and blocks 2 and 3 hold
 * the float settings.
 */
using Common.Library;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    public class IDE_DM_51LR14_1 : SafetyModuleBase
    {
        private ushort criterium;
        private float startingCurrent;
        private float minimumSpeed;
        private int triggerTime;
        /// <summary>
        /// Defaults to true for a new module; Translate(raw) overwrites it from bit 3 of the flag
        /// word.
        /// </summary>
        private bool blockAfterAction = true;
        private InputOutputBinding speedMeasurementInput;

        public ushort Criterium { get => criterium; set => SetProperty(ref criterium, value); }
        public float StartingCurrent { get => startingCurrent; set => SetProperty(ref startingCurrent, value); }
        public float MinimumSpeed { get => minimumSpeed; set => SetProperty(ref minimumSpeed, value); }
        public int TriggerTime { get => triggerTime; set => SetProperty(ref triggerTime, value); }
        public bool BlockAfterAction { get => blockAfterAction; set => SetProperty(ref blockAfterAction, value); }
        public InputOutputBinding SpeedMeasurementInput { get => speedMeasurementInput; set => SetProperty(ref speedMeasurementInput, value); }

        public IDE_DM_51LR14_1()
        {
            // Fixed function number for a new instance; Translate(raw) replaces it with the value
            // read from block 0 at offset 3.
            FunctionIdentificator = 14;
            SpeedMeasurementInput = new InputOutputBinding("Wejście pomiaru prędkości");
        }

        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);
            // The input address is kept as two single bytes at offsets 11 and 12, not as a 16-bit
            // value.
            SpeedMeasurementInput.Module = raw[0][11];
            SpeedMeasurementInput.Track = raw[0][12];
            StartingCurrent = Translator.ToFloat(raw[2], 9, Endianness.Middle);
            MinimumSpeed = Translator.ToFloat(raw[2], 13, Endianness.Middle);
            // The stored float is multiplied by 1000 and truncated, so 0.25 becomes 250 and 0.0004
            // becomes 0; Translate() divides by 1000 to reverse it.
            TriggerTime = (int)(Translator.ToFloat(raw[3], 1, Endianness.Middle) * 1000);


            ushort bools = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
            IsUserVisible = bools.IsBitSet(0);
            IsEnabled = bools.IsBitSet(1);
            // Only bit 2 is kept, so ActionType is 0 or 1 after decoding.
            ActionType = (ushort)(bools.IsBitSet(2) ? 1 : 0);
            BlockAfterAction = bools.IsBitSet(3);
            bool b1 = bools.IsBitSet(12);
            bool b0 = bools.IsBitSet(5);
            // Criterium is built from two non-adjacent bits, with bit 12 as the high bit and bit 5
            // as the low bit, minus one. Bit 5 alone gives 0, bit 12 alone gives 1 and both give
            // 2; neither gives -1, which wraps to 65535 in the ushort.
            Criterium = (ushort)(Convert.ToInt32(b1) * 2 + Convert.ToInt32(b0) - 1);
        }

        public override List<byte[]> Translate()
        {
            // Cloning leaves the stored blocks untouched, and each call returns its own arrays.
            List<byte[]> ret = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            ret[0].InsertUInt16(ModuleIdentificator, 1, Endianness.BigEndian);
            ret[0].InsertUInt16(FunctionIdentificator, 3, Endianness.BigEndian);
            ret[0].InsertUInt16(FunctionIndex, 5, Endianness.BigEndian);
            ret[0][11] = SpeedMeasurementInput.Module;
            ret[0][12] = SpeedMeasurementInput.Track;

            // The flag word is read back from the copy, so bits not set below keep their stored
            // values.
            ushort bools = ret[0].ToUInt16(7, Endianness.BigEndian);

            bools.ToggleBit(0, IsUserVisible);
            bools.ToggleBit(1, IsEnabled);
            // Any nonzero ActionType sets bit 2, so a value such as 3 decodes back as 1.
            bools.ToggleBit(2, ActionType > 0);
            bools.ToggleBit(3, BlockAfterAction);


            // Criterium + 1 is split back into bits 5 and 12: 0 gives 1 (bit 5 only) and 2 gives 3
            // (both). 65535 gives 65536, whose low two bits are clear, so it survives a round
            // trip.
            bools.ToggleBit(5, BitUtils.IsBitSet(Criterium + 1, 0));
            bools.ToggleBit(12, BitUtils.IsBitSet(Criterium + 1, 1));

            ret[0].InsertUInt16(bools, 7, Endianness.BigEndian);

            ret[2].InsertFloat(StartingCurrent, 9, Endianness.Middle);
            ret[2].InsertFloat(MinimumSpeed, 13, Endianness.Middle);
            ret[3].InsertFloat(TriggerTime / 1000f, 1, Endianness.Middle);
            return ret;
        }
    }
}
