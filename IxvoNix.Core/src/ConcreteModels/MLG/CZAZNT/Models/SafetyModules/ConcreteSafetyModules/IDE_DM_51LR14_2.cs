/*
 * Converts a second safety function between raw byte blocks and properties. Block 0 uses the same
 * layout for identifiers, flag word and input address, while blocks 2 and 3 hold different float
 * settings. Translate(raw) decodes everything from the given blocks. Translate() writes into a
 * deep copy of Basis, or a new basis, so unmodeled bytes stay as they were. Unlike the decoder,
 * the encoder also stores Criterium + 1 as a 16-bit value at block 0, offset 9.
 */
using Common.Library;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    public class IDE_DM_51LR14_2 : SafetyModuleBase
    {
        
        private ushort criterium;
        private float acceptableStartingTime;
        private float minimumSpeed;
        private int regenerationTime;
        private bool blockAfterAction = true;
        private InputOutputBinding speedMeasurementInput;

        public ushort Criterium { get => criterium;set => SetProperty(ref criterium, value); }
        public float AcceptableStartingTime { get => acceptableStartingTime; set => SetProperty(ref acceptableStartingTime, value); }
        public float MinimumSpeed { get => minimumSpeed; set => SetProperty(ref minimumSpeed, value); }
        public int RegenerationTime { get => regenerationTime; set => SetProperty(ref regenerationTime, value); }
        public bool BlockAfterAction { get => blockAfterAction; set => SetProperty(ref blockAfterAction, value); }
        public InputOutputBinding SpeedMeasurementInput { get => speedMeasurementInput; set => SetProperty(ref speedMeasurementInput, value); }

        public IDE_DM_51LR14_2()
        {
            // Fixed function number for a new instance; decoding replaces it with the stored
            // value.
            FunctionIdentificator = 15;
            SpeedMeasurementInput = new InputOutputBinding("Wejście pomiaru prędkości");
        }
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            ModuleIdentificator = Translator.ToUInt16(raw[0], 1, Endianness.BigEndian);
            FunctionIdentificator = Translator.ToUInt16(raw[0], 3, Endianness.BigEndian);
            FunctionIndex = Translator.ToUInt16(raw[0], 5, Endianness.BigEndian);

            MinimumSpeed = Translator.ToFloat(raw[2], 13, Endianness.Middle);
            AcceptableStartingTime = Translator.ToFloat(raw[3], 1, Endianness.Middle);
            // The float is truncated with no scaling, so 2.7 becomes 2; Translate() writes the
            // integer back as a whole-number float.
            RegenerationTime = (int)Translator.ToFloat(raw[3], 9, Endianness.Middle);
            SpeedMeasurementInput.Module = raw[0][11];
            SpeedMeasurementInput.Track = raw[0][12];
            ushort bools = Translator.ToUInt16(raw[0], 7, Endianness.BigEndian);
            IsUserVisible = bools.IsBitSet(0);
            IsEnabled = bools.IsBitSet(1);
            ActionType = (ushort)(bools.IsBitSet(2) ? 1 : 0);
            BlockAfterAction = bools.IsBitSet(3);
            bool b1 = bools.IsBitSet(12);
            bool b0 = bools.IsBitSet(5);
            // Bit 12 counts two and bit 5 counts one, minus one, so bit 5 alone gives 0 and
            // neither bit set wraps to 65535.
            Criterium = (ushort)(Convert.ToInt32(b1) * 2 + Convert.ToInt32(b0) - 1);
        }

        public override List<byte[]> Translate()
        {
            // Cloning keeps the stored blocks unchanged and returns independent arrays.
            List<byte[]> ret = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            ret[0].InsertUInt16(ModuleIdentificator, 1, Endianness.BigEndian);
            ret[0].InsertUInt16(FunctionIdentificator, 3, Endianness.BigEndian);
            ret[0].InsertUInt16(FunctionIndex, 5, Endianness.BigEndian);
            // This value is written in addition to the flag bits, but decoding reads only the
            // bits. Criterium 2 stores 3 here, and 65535 wraps to 0 through the ushort cast.
            ret[0].InsertUInt16(((ushort)(Criterium + 1)), 9, Endianness.BigEndian);

            // The flag word is re-read from the copy so bits this class does not touch keep their
            // values.
            ushort bools = ret[0].ToUInt16(7, Endianness.BigEndian);

            bools.ToggleBit(0, IsUserVisible);
            bools.ToggleBit(1, IsEnabled);
            // Any nonzero ActionType sets bit 2 and decodes back as 1.
            bools.ToggleBit(2, ActionType > 0);
            bools.ToggleBit(3, BlockAfterAction);

            bools.ToggleBit(5, BitUtils.IsBitSet(Criterium + 1, 0));
            // Criterium 1 gives 2, which clears bit 5 and sets bit 12.
            bools.ToggleBit(12, BitUtils.IsBitSet(Criterium + 1, 1));

            ret[0].InsertUInt16(bools, 7, Endianness.BigEndian);

            ret[2].InsertFloat(MinimumSpeed, 13, Endianness.Middle);
            ret[3].InsertFloat(AcceptableStartingTime, 1, Endianness.Middle);
            // RegenerationTime goes back as a whole-number float at block 3, offset 9.
            ret[3].InsertFloat(RegenerationTime, 9, Endianness.Middle);
            ret[0][11] = SpeedMeasurementInput.Module;
            ret[0][12] = SpeedMeasurementInput.Track;
            return ret;
        }
    }
}
