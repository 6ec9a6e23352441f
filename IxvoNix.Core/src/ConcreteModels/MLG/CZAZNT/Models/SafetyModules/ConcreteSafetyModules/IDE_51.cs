/*
 * Maps a safety module's settings between raw byte frames and typed properties. Translate(raw)
 * decodes identifiers, two profile numbers, a criterion, a phase count and ten floats. It also
 * reads a config word whose bits drive five flags and two mode values. Translate() writes these
 * back into a deep clone of Basis or a fresh basis. Several values are shifted by one between
 * device and model, and each shift on read has its inverse on write so that a read followed by a
 * write round-trips.
 */
using System;
using System.Collections.Generic;
using Common.Library;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    public class IDE_51 : SafetyModuleBase
    {
        #region Fields
        /// <summary>
        /// Translate(raw) assigns every one of these fields. Their initial values only reach the
        /// device when a module built by the constructor is written with Translate() without a
        /// prior read.
        /// </summary>
        private ushort minimumNumberOfEnergizedPhases = 0;
        private ushort criterium = 0;
        private float startingCurrent = 0.0f;
        private float reversionFactor = 0.0f;
        private ushort dependentTimeProfile = 0;
        private float timeMultiplicatorK2 = 1;
        private float timeMultiplicatorK1 = 0.086f;
        private float alphaParameter = 0.02f;
        private float cFactor = 0.019f;
        private ushort vanishTimeProfile = 0;
        private float vanishTime = 1;
        private float vanishTimeMultiplicator = 1;
        private float alphaProfileFactor = 1;
        private bool coldStartValueRaise = false;
        private bool isBlockadeMagnetCurrentEnabled = false;
        private float blockadeMagnetCurrentMult = 0;
        /// <summary>
        /// Stored as an int but carried by config bit 7 alone, so Translate(raw) yields 0 or 1.
        /// Translate() sets the bit for any value above zero, so 2 reads back as 1 and a negative
        /// value reads back as 0.
        /// </summary>
        private int blockadeMode = 0;
        private bool blockAfterAction = false;
        #endregion
        #region Properties
        public ushort MinimumNumberOfEnergizedPhases
        {
            get
            {
                return this.minimumNumberOfEnergizedPhases;
            }
            set
            {
                SetProperty(ref this.minimumNumberOfEnergizedPhases, value);
            }
        }
        public ushort Criterium
        {
            get
            {
                return this.criterium;
            }
            set
            {
                SetProperty(ref this.criterium, value);
            }
        }
        public float StartingCurrent
        {
            get
            {
                return this.startingCurrent;
            }
            set
            {
                SetProperty(ref this.startingCurrent, value);
            }
        }
        public float ReversionFactor
        {
            get
            {
                return this.reversionFactor;
            }
            set
            {
                SetProperty(ref this.reversionFactor, value);
            }
        }
        public ushort DependentTimeProfile
        {
            get
            {
                return this.dependentTimeProfile;
            }
            set
            {
                SetProperty(ref this.dependentTimeProfile, value);
            }
        }
        public float TimeMultiplicatorK2
        {
            get
            {
                return this.timeMultiplicatorK2;
            }
            set
            {
                SetProperty(ref this.timeMultiplicatorK2, value);
            }
        }
        public float TimeMultiplicatorK1
        {
            get
            {
                return this.timeMultiplicatorK1;
            }
            set
            {
                SetProperty(ref this.timeMultiplicatorK1, value);
            }
        }
        public float AlphaParameter
        {
            get
            {
                return this.alphaParameter;
            }
            set
            {
                SetProperty(ref this.alphaParameter, value);
            }
        }
        public float CFactor
        {
            get
            {
                return this.cFactor;
            }
            set
            {
                SetProperty(ref this.cFactor, value);
            }
        }
        public ushort VanishTimeProfile
        {
            get
            {
                return this.vanishTimeProfile;
            }
            set
            {
                SetProperty(ref this.vanishTimeProfile, value);
            }
        }
        public float VanishTime
        {
            get
            {
                return this.vanishTime;
            }
            set
            {
                SetProperty(ref this.vanishTime, value);
            }
        }
        public float VanishTimeMultiplicator
        {
            get
            {
                return this.vanishTimeMultiplicator;
            }
            set
            {
                SetProperty(ref this.vanishTimeMultiplicator, value);
            }
        }
        public float AlphaProfileFactor
        {
            get
            {
                return this.alphaProfileFactor;
            }
            set
            {
                SetProperty(ref this.alphaProfileFactor, value);
            }
        }
        public bool ColdStartValueRaise
        {
            get
            {
                return this.coldStartValueRaise;
            }
            set
            {
                SetProperty(ref this.coldStartValueRaise, value);
            }
        }
        public bool IsBlockadeMagnetCurrentEnabled
        {
            get
            {
                return this.isBlockadeMagnetCurrentEnabled;
            }
            set
            {
                SetProperty(ref this.isBlockadeMagnetCurrentEnabled, value);
            }
        }
        public float BlockadeMagnetCurrentMult
        {
            get
            {
                return this.blockadeMagnetCurrentMult;
            }
            set
            {
                SetProperty(ref this.blockadeMagnetCurrentMult, value);
            }
        }
        public int BlockadeMode
        {
            get
            {
                return this.blockadeMode;
            }
            set
            {
                SetProperty(ref this.blockadeMode, value);
            }
        }
        public bool BlockAfterAction
        {
            get
            {
                return this.blockAfterAction;
            }
            set
            {
                SetProperty(ref this.blockAfterAction, value);
            }
        }
        #endregion
        #region Ctors
        public IDE_51() : base()
        {
            // Translate(raw) overwrites this with the value at raw[0] offset 3.
            this.FunctionIdentificator = 5;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Requires six frames and reads nothing from raw[1]. raw[0] must reach index 16 for the
        /// UInt16 at offset 15, and raw[2] through raw[5] must reach index 16 for floats at offset
        /// 13. base.Translate runs first with the same list.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
            this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
            this.FunctionIndex = Translator.ToUInt16(raw[0], 5);
            this.DependentTimeProfile = Translator.ToUInt16(raw[0], 13);
            this.VanishTimeProfile = Translator.ToUInt16(raw[0], 15);

            // The device stores both profiles one-based, and the model uses zero-based values. A
            // raw 0 wraps the ushort to 65535, which the write wraps back to 0.
            this.DependentTimeProfile -= 1;
            this.VanishTimeProfile -= 1;

            // The phase count comes from the single byte at raw[0] index 12. That byte lies within
            // the two bytes Translate() fills when it writes a UInt16 at offset 11.
            this.MinimumNumberOfEnergizedPhases = Convert.ToUInt16(raw[0][12]);
            // The stored criterion is one-based: a raw 3 becomes 2, a raw 0 gives -1 and clamps to
            // 0, and anything above 65 clamps to 64. The write adds 1 back, so a raw 0 is
            // rewritten as 1.
            this.Criterium = Convert.ToUInt16((Convert.ToInt32(Translator.ToUInt16(raw[0], 9)) - 1).LimitToRange(0, 64));

            this.StartingCurrent = Translator.ToFloat(raw[2], 9);
            this.TimeMultiplicatorK2 = Translator.ToFloat(raw[2], 13);
            this.TimeMultiplicatorK1 = Translator.ToFloat(raw[3], 1);
            this.AlphaParameter = Translator.ToFloat(raw[3], 5);
            this.CFactor = Translator.ToFloat(raw[3], 9);
            this.VanishTime = Translator.ToFloat(raw[3], 13);
            this.VanishTimeMultiplicator = Translator.ToFloat(raw[4], 1);
            this.AlphaProfileFactor = Translator.ToFloat(raw[4], 5);
            this.BlockadeMagnetCurrentMult = Translator.ToFloat(raw[4], 9);
            // ReversionFactor sits at raw[5] offset 5; raw[5] offset 1 is not read by this class.
            this.ReversionFactor = Translator.ToFloat(raw[5], 5);


            // Bit layout: 0 user visible, 1 enabled, 2 action type, 3 block after action, 4 cold
            // start raise, 6 blockade magnet current enabled, 7 blockade mode. Bit 5 is not
            // decoded.
            var config = Translator.ToUInt16(raw[0], 7);
            this.IsUserVisible = BitUtils.IsBitSet(config, 0);
            this.IsEnabled = BitUtils.IsBitSet(config, 1);
            this.ActionType = BitUtils.IsBitSet(config, 2) ? (ushort)1 : (ushort)0;
            this.BlockAfterAction = BitUtils.IsBitSet(config, 3);
            this.ColdStartValueRaise = BitUtils.IsBitSet(config, 4);
            this.IsBlockadeMagnetCurrentEnabled = BitUtils.IsBitSet(config, 6);
            this.BlockadeMode = BitUtils.IsBitSet(config, 7) ? 1 : 0;
        }
        /// <summary>
        /// Writes into a deep clone of Basis when one exists, otherwise into a new basis, so bytes
        /// this class does not map keep their values from that buffer.
        /// </summary>
        public override List<byte[]> Translate()
        {
            var result = this.Basis == null ? SafetyModuleBase.CreateNewBasis() : this.Basis.DeepClone();

            Translator.InsertUInt16(this.ModuleIdentificator, result[0], 1);
            Translator.InsertUInt16(this.FunctionIdentificator, result[0], 3);

            Translator.InsertUInt16(this.FunctionIndex, result[0], 5);

            // Criterium 0 is stored as 1. The sum is computed as an int, so a Criterium of 65535
            // gives 65536 and Convert.ToUInt16 throws OverflowException.
            Translator.InsertUInt16(Convert.ToUInt16(this.Criterium + 1), result[0], 9);
            Translator.InsertUInt16(this.MinimumNumberOfEnergizedPhases, result[0], 11);
            Translator.InsertUInt16((ushort)(this.DependentTimeProfile + 1), result[0], 13);
            Translator.InsertUInt16((ushort)(this.VanishTimeProfile + 1), result[0], 15);


            // Starting from the existing config word and toggling bits 0 to 4, 6 and 7 leaves bit
            // 5 and all bits above 7 as the starting buffer had them.
            var config = Translator.ToUInt16(result[0], 7);
            config.ToggleBit(0, this.IsUserVisible);
            config.ToggleBit(1, this.IsEnabled);
            config.ToggleBit(2, this.ActionType > 0);
            config.ToggleBit(3, this.BlockAfterAction);
            config.ToggleBit(4, this.ColdStartValueRaise);
            config.ToggleBit(6, this.IsBlockadeMagnetCurrentEnabled);
            config.ToggleBit(7, this.BlockadeMode > 0);
            Translator.InsertUInt16(config, result[0], 7);


            Translator.InsertFloat(this.StartingCurrent, result[2], 9);
            Translator.InsertFloat(this.TimeMultiplicatorK2, result[2], 13);
            Translator.InsertFloat(this.TimeMultiplicatorK1, result[3], 1);
            Translator.InsertFloat(this.AlphaParameter, result[3], 5);
            Translator.InsertFloat(this.CFactor, result[3], 9);
            Translator.InsertFloat(this.VanishTime, result[3], 13);
            Translator.InsertFloat(this.VanishTimeMultiplicator, result[4], 1);
            Translator.InsertFloat(this.AlphaProfileFactor, result[4], 5);
            // Each float goes to the same frame and offset it was read from. No two values share a
            // slot, so the order of these writes does not change the result.
            Translator.InsertFloat(this.ReversionFactor, result[5], 5);
            Translator.InsertFloat(this.BlockadeMagnetCurrentMult, result[4], 9);

            return result;
        }
        #endregion
    }
}
