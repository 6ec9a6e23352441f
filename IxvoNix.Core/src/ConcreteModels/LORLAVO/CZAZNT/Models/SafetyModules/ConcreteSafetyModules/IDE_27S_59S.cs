using Common.Library;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    /// <summary>
    /// Safety module responsible for the setting of generator’s safety under high and low voltage conditions.
    /// The module can work either as a protection defending the generator against the leap of voltage or
    /// difference of voltage values (comparison 59S) as well as a module defending the generator against voltage drops of
    /// given percent value from RMS value of voltage from previous periods or cycles (comparison 27S).
    /// </summary>
    public class IDE_27S_59S : SafetyModuleBase
    {
        private int mode = 0;

        /// <summary>
        /// Module operation mode enumeration (27S or 59S). 27S is an undervoltage protection and 59S is an overvoltage protection.
        /// </summary>
        public int Mode
        {
            get { return mode; }
            set { SetProperty(ref mode, value); }
        }

        private int numberOfEnergizedPhases;

        /// <summary>
        /// Uint of number of phases for which at least one should switch the module which does not detect the overvoltage or undervoltage condition thus setting the output to 1.
        /// </summary>
        public int NumberOfEnergizedPhases
        {
            get { return numberOfEnergizedPhases; }
            set { SetProperty(ref numberOfEnergizedPhases, value); }
        }

        private float voltageDelta;

        /// <summary>
        /// Float of a voltage difference in percent for undervoltage protection or voltage value for overvoltage protection.
        /// </summary>
        public float VoltageDelta
        {
            get { return voltageDelta; }
            set { SetProperty(ref voltageDelta, value); }
        }

        private float minimumVoltage;

        /// <summary>
        /// Float of the reading of lowest possible voltage value at which hardware starts to measure the voltage difference for undervoltage protection.
        /// </summary>
        public float MinimumVoltage
        {
            get { return minimumVoltage; }
            set { SetProperty(ref minimumVoltage, value); }
        }

        private float resetTime;

        /// <summary>
        /// Float of a voltage value which should be used to reset the module for overvoltage protection.
        /// </summary>
        public float ResetTime
        {
            get { return resetTime; }
            set { SetProperty(ref resetTime, value); }
        }

        private int voltageType = 0;

        /// <summary>
        /// Module working mode enumeration in detection of voltage for the same phases (0) or different phases (1).
        /// </summary>
        public int VoltageType
        {
            get { return voltageType; }
            set { SetProperty(ref voltageType, value); }
        }

        private float actionTime;

        /// <summary>
        /// Float of a moment of switching the output by module.
        /// </summary>
        public float ActionTime
        {
            get { return actionTime; }
            set { SetProperty(ref actionTime, value); }
        }

        private bool blockAfterAction = true;

        /// <summary>
        /// Locking module bit which can be set in the software mode by marking the module output as a reset signal for other module.
        /// </summary>
        public bool BlockAfterAction
        {
            get { return blockAfterAction; }
            set { SetProperty(ref blockAfterAction, value); }
        }

        /// <summary>
        /// Uint of the module's identyficator in the internal library of modules
        /// </summary>
        public IDE_27S_59S() : base()
        {
            FunctionIdentificator = 27;
        }

        /// <summary>
        /// Fills the model from the device frames. The list must hold at least five frames, because
        /// index 4 is read. Each property assignment raises change notification through
        /// SetProperty.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            ModuleIdentificator = raw[0].ToUInt16(1);
            FunctionIdentificator = raw[0].ToUInt16(3);
            FunctionIndex = raw[0].ToUInt16(5);

            ushort eventMask = raw[0].ToUInt16(7);
            IsUserVisible = eventMask.IsBitSet(0);
            IsEnabled = eventMask.IsBitSet(1);
            ActionType = (ushort)(eventMask.IsBitSet(2) ? 1 : 0);
            BlockAfterAction = eventMask.IsBitSet(3);
            VoltageType = eventMask.IsBitSet(5) ? 1 : 0;
            // The mode sits in the event mask from bit 13 upward, stored one higher than the Mode
            // value. Subtracting 1 maps it back, so a stored 1 gives Mode 0 and a stored 2 gives
            // Mode 1. This must stay in step with the write in Translate().
            Mode = eventMask.TakeBits(13, 15) - 1;


            NumberOfEnergizedPhases = raw[0].ToUInt16(11);

            VoltageDelta = raw[2].ToFloat(9);
            ActionTime = raw[2].ToFloat(13);

            ResetTime = raw[3].ToFloat(1);
            MinimumVoltage = raw[4].ToFloat(13);
        }

        public override List<byte[]> Translate()
        {
            // Starts from a clone of the last received frames, or from a fresh basis, so that
            // bytes this class does not model keep their values.
            var bytes = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            bytes[0].InsertUInt16(ModuleIdentificator, 1 /* Module identificator */);
            bytes[0].InsertUInt16(FunctionIdentificator, 3 /* Function identificator */);
            bytes[0].InsertUInt16(FunctionIndex, 5);

            // The current mask is read first so that bits not handled here (for example bit 4 and
            // bits 6–12) pass through unchanged.
            ushort eventMask = bytes[0].ToUInt16(7);
            eventMask.ToggleBit(0, IsUserVisible);
            eventMask.ToggleBit(1, IsEnabled);
            eventMask.ToggleBit(2, ActionType > 0);
            eventMask.ToggleBit(3, BlockAfterAction);
            eventMask.ToggleBit(5, VoltageType > 0);
            // Writes Mode + 1 into the two bits starting at 13. For example, Mode 0 becomes 1 <<
            // 13 = 8192 and Mode 1 becomes 16384. This is the inverse of the -1 applied on read.
            eventMask.CopyBits((ushort)((Mode + 1) << 13), 13, 2);
            bytes[0].InsertUInt16(eventMask, 7);

            // The cast keeps only the low 16 bits, so a negative or too-large count is written
            // wrapped, not rejected.
            bytes[0].InsertUInt16((ushort)NumberOfEnergizedPhases, 11 /* Number of Energized Phases */);

            bytes[2].InsertFloat(ActionTime, 13 /* Czas działania modułu */);
            bytes[2].InsertFloat(VoltageDelta, 9 /* Różnica napięć w % / Wartość napięcia */);

            bytes[3].InsertFloat(ResetTime, 1 /* Parametr Up (V) */);

            bytes[4].InsertFloat(MinimumVoltage, 13 /* Parametr Umin */);

            return bytes;
        }
    }
}
