using Common.Library;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    /// <summary>
    ///Safety module responsible for the protection of starting conditions for the ongoing motor.The protection protects the motor against an excessive temperature during its startup.
    ///In the set of parameters of the protection, the user can define a characteristic curve of the heating temperature which provides an adequate detection accuracy
    ///both in the motor's startup condition and steady-state condition.</summary>
    public class IDE_46 : SafetyModuleBase
    {
        private ushort criterium = 1;

        /// <summary>
        /// The index of the analogue selector that defines the measured current.
        /// </summary>
        public ushort Criterium { get { return criterium; } set { SetProperty(ref criterium, value); } }

        private float startingCurrent = 0.2f;

        /// <summary>
        /// Starting current at which the integration is initiated.Normally, it is specified as 0.8–1.05 of the full load current.
        /// </summary>
        public float StartingCurrent { get { return startingCurrent; } set { SetProperty(ref startingCurrent, value); } }

        private float reversionFactor = 0.98f;

        /// <summary>
        /// The constant reversion factor defines the reset level of the thermal model. For example, 98% means that the model will be reset to the temperature of 98% Qmax.
        /// </summary>
        public float ReversionFactor { get { return reversionFactor; } set { SetProperty(ref reversionFactor, value); } }

        private ushort dependentTimeProfile;

        /// <summary>
        /// The index of the analogue profile which element consists of both timestamps and alpha profile factors.The value is used to obtain the alpha factor as a function of time.
        /// </summary>
        public ushort DependentTimeProfile { get { return dependentTimeProfile; } set { SetProperty(ref dependentTimeProfile, value); } }

        private float timeMultiplicatorK1 = 0.14f;

        /// <summary>
        /// The constant time multiplicators time M 1, M 2 define functions described with a formula below: tM 1 = (k 1 (I c /I p (tk 1 – 1)) + 1) tM 2 = (k 2 (I c /I p (tk 1 – 1)) + 1)M 1, M 2
        /// </summary>
        public float TimeMultiplicatorK1 { get { return timeMultiplicatorK1; } set { SetProperty(ref timeMultiplicatorK1, value); } }

        private float timeMultiplicatorK2 = 1f;

        /// <summary>
        /// The constant time multiplicators time M 1, M 2 define functions described with a formula below: tM 1 = (k 1 (I c /I p (tk 1 – 1)) + 1) tM 2 = (k 2 (I c /I p (tk 1 – 1)) + 1)M 1, M 2
        /// </summary>
        public float TimeMultiplicatorK2 { get { return timeMultiplicatorK2; } set { SetProperty(ref timeMultiplicatorK2, value); } }

        private float alphaParameter = 0.02f;

        /// <summary>
        /// The alpha parameter of the model, an ability to permanently change the required alpha factor.
        /// </summary>
        public float AlphaParameter { get { return alphaParameter; } set { SetProperty(ref alphaParameter, value); } }

        private float cFactor;

        /// <summary>
        /// The thermal overload factor.It may be defined as a ratio of the permitted extra heat that can be applied to a motor during the operation to the maximum permitted temperature.
        /// </summary>
        public float CFactor { get { return cFactor; } set { SetProperty(ref cFactor, value); } }

        private bool coldStartValueRaise = false;

        /// <summary>
        /// Activation of the module makes it possible to raise the thermal generator model by a constant value.
        /// </summary>
        public bool ColdStartValueRaise { get { return coldStartValueRaise; } set { SetProperty(ref coldStartValueRaise, value); } }

        private ushort vanishTimeProfile;

        /// <summary>
        /// The index of the double analogue profile that defines the vanish-time(first element in pair) and vanish-time factor(second element in pair).
        /// </summary>
        public ushort VanishTimeProfile { get { return vanishTimeProfile; } set { SetProperty(ref vanishTimeProfile, value); } }

        private float vanishTime = 1f;

        /// <summary>
        /// The alpha parameter of the model, an ability to permanently change the required vanish time constant .
        /// </summary>
        public float VanishTime { get { return vanishTime; } set { SetProperty(ref vanishTime, value); } }

        private float vanishTimeMultiplicator = 1f;

        /// <summary>
        /// The alpha parameter of the model, an ability to permanently change the required vanish time multiplicator .
        /// </summary>
        public float VanishTimeMultiplicator { get { return vanishTimeMultiplicator; } set { SetProperty(ref vanishTimeMultiplicator, value); } }

        private float alphaProfileFactor = 1f;

        /// <summary>
        /// Correction factor that is used to multiply the model alpha value.
        /// </summary>
        public float AlphaProfileFactor { get { return alphaProfileFactor; } set { SetProperty(ref alphaProfileFactor, value); } }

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
        public IDE_46() : base()
        {
            FunctionIdentificator = 9;
        }

        /// <summary>
        /// Fills the model from the device frames. The list must hold at least six frames, because
        /// index 5 (the reversion factor) is read.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            ModuleIdentificator = raw[0].ToUInt16(1);
            FunctionIdentificator = raw[0].ToUInt16(3);
            FunctionIndex = raw[0].ToUInt16(5);
            // The selector index is stored one-based. Subtracting 1 and clamping to 0..64 turns a
            // stored 0 into 0 rather than -1, and caps larger values at 64.
            Criterium = Convert.ToUInt16((raw[0].ToUInt16(9) - 1).LimitToRange(0, 64));

            // The profile indexes are also stored one-based, but here the ushort decrement wraps:
            // a stored 0 becomes 65535. On write, 65535 + 1 cast to ushort gives 0 again, so an
            // unset profile round-trips unchanged.
            DependentTimeProfile = raw[0].ToUInt16(13); DependentTimeProfile -= 1;
            VanishTimeProfile = raw[0].ToUInt16(15); VanishTimeProfile -= 1;

            StartingCurrent = raw[2].ToFloat(9);
            ReversionFactor = raw[5].ToFloat(5);
            TimeMultiplicatorK2 = raw[2].ToFloat(13);
            TimeMultiplicatorK1 = raw[3].ToFloat(1);
            AlphaParameter = raw[3].ToFloat(5);
            CFactor = raw[3].ToFloat(9);
            VanishTime = raw[3].ToFloat(13);
            VanishTimeMultiplicator = raw[4].ToFloat(1);
            AlphaProfileFactor = raw[4].ToFloat(5);

            // Bit 4 (cold start raise) is used only by this module. ActionType and the block bit
            // share positions 2 and 3 with the other modules.
            ushort eventMask = raw[0].ToUInt16(7);
            IsUserVisible = eventMask.IsBitSet(0);
            IsEnabled = eventMask.IsBitSet(1);
            ActionType = (ushort)(eventMask.IsBitSet(2) ? 1 : 0);
            BlockAfterAction = eventMask.IsBitSet(3);
            ColdStartValueRaise = eventMask.IsBitSet(4);
        }

        public override List<byte[]> Translate()
        {
            // Works on a clone of the received frames, or on a new basis, so that fields not
            // modelled here survive the write.
            var bytes = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            bytes[0].InsertUInt16(ModuleIdentificator, 1 /* Module identificator */);
            bytes[0].InsertUInt16(FunctionIdentificator, 3 /* Function identificator */);
            bytes[0].InsertUInt16(FunctionIndex, 5);
            // Inverse of the read: a zero-based Criterium of 0 is stored as 1.
            bytes[0].InsertUInt16((ushort)(Criterium + 1), 9 /* Criterium */);

            bytes[0].InsertUInt16((ushort)(DependentTimeProfile + 1), 13);
            bytes[0].InsertUInt16((ushort)(VanishTimeProfile + 1), 15);

            // The existing mask is read back so that bits other than 0–4 keep their received
            // values.
            ushort eventMask = bytes[0].ToUInt16(7);
            eventMask.ToggleBit(0, IsUserVisible);
            eventMask.ToggleBit(1, IsEnabled);
            eventMask.ToggleBit(2, ActionType > 0);
            eventMask.ToggleBit(3, BlockAfterAction);
            eventMask.ToggleBit(4, ColdStartValueRaise);
            bytes[0].InsertUInt16(eventMask, 7);

            bytes[2].InsertFloat(StartingCurrent, 9 /* Prąd rozruchowy */);
            bytes[2].InsertFloat(TimeMultiplicatorK2, 13 /* Heat reduction */);

            bytes[3].InsertFloat(TimeMultiplicatorK1, 1 /* Heat Increase */);
            bytes[3].InsertFloat(AlphaParameter, 5 /* Time constant starting */);
            bytes[3].InsertFloat(CFactor, 9 /* Time constant (I<I1) */);
            bytes[3].InsertFloat(VanishTime, 13 /* Time constant vanish */);

            bytes[4].InsertFloat(VanishTimeMultiplicator, 1 /* vanish time multiplicator */);
            bytes[4].InsertFloat(AlphaProfileFactor, 5 /* Time constant current load */);

            bytes[5].InsertFloat(ReversionFactor, 5 /* Reversion factor */);

            return bytes;
        }
    }
}
