/*
 * Maps a safety module's settings between a list of raw byte frames and typed properties.
 * Translate(raw) decodes identifiers, a config bit word, twelve floats and two input bindings from
 * fixed offsets. Translate() writes the same values back at the same offsets, into a deep clone of
 * Basis or a fresh basis. The constructor must build InputBindings before either method runs,
 * because both index its two entries directly.
 */
using Common.Library;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    public class IDE_49_2 : SafetyModuleBase
    {
        #region Fields
        /// <summary>
        /// Backing fields for the properties below; each setter goes through the base class's
        /// SetProperty rather than assigning the field directly.
        /// </summary>
        private float asymmetryFactor;
        private float solidShareFactor;
        private ushort temperatureSource;
        private float temperatureParameter;
        private float temperatureIncrement;
        private float timeConstantT1;
        private float timeConstantT2;
        private float constantElongationFactorT1;
        private float constantElongationFactorT2;
        private float blockTemperature;
        private float signalizationTemperature;
        private float shutOffTemperature;
        private float baseCurrentFactor;
        private IReadOnlyList<InputOutputBinding> inputBindings;
        #endregion
        #region Properties
        public float AsymmetryFactor
        {
            get
            {
                return asymmetryFactor;
            }
            set
            {
                SetProperty(ref asymmetryFactor, value);
            }
        }
        public float SolidShareFactor
        {
            get
            {
                return solidShareFactor;
            }
            set
            {
                SetProperty(ref solidShareFactor, value);
            }
        }
        /// <summary>
        /// Only bit 5 of the config word carries this value, so Translate(raw) yields just 0 or 1.
        /// Translate() writes any nonzero value as a set bit, so a value of 2 reads back as 1.
        /// </summary>
        public ushort TemperatureSource
        {
            get
            {
                return temperatureSource;
            }
            set
            {
                SetProperty(ref temperatureSource, value);
            }
        }
        public float TemperatureParameter
        {
            get
            {
                return temperatureParameter;
            }
            set
            {
                SetProperty(ref temperatureParameter, value);
            }
        }
        public float TemperatureIncrement
        {
            get
            {
                return temperatureIncrement;
            }
            set
            {
                SetProperty(ref temperatureIncrement, value);
            }
        }
        public float TimeConstantT1
        {
            get
            {
                return timeConstantT1;
            }
            set
            {
                SetProperty(ref timeConstantT1, value);
            }
        }
        public float TimeConstantT2
        {
            get
            {
                return timeConstantT2;
            }
            set
            {
                SetProperty(ref timeConstantT2, value);
            }
        }
        public float ConstantElongationFactorT1
        {
            get
            {
                return constantElongationFactorT1;
            }
            set
            {
                SetProperty(ref constantElongationFactorT1, value);
            }
        }
        public float ConstantElongationFactorT2
        {
            get
            {
                return constantElongationFactorT2;
            }
            set
            {
                SetProperty(ref constantElongationFactorT2, value);
            }
        }
        public float BlockTemperature
        {
            get
            {
                return blockTemperature;
            }
            set
            {
                SetProperty(ref blockTemperature, value);
            }
        }
        public float SignalizationTemperature
        {
            get
            {
                return signalizationTemperature;
            }
            set
            {
                SetProperty(ref signalizationTemperature, value);
            }
        }
        public float ShutOffTemperature
        {
            get
            {
                return shutOffTemperature;
            }
            set
            {
                SetProperty(ref shutOffTemperature, value);
            }
        }
        public float BaseCurrentFactor
        {
            get
            {
                return baseCurrentFactor;
            }
            set
            {
                SetProperty(ref baseCurrentFactor, value);
            }
        }
        /// <summary>
        /// Excluded from JSON, so the bindings are not restored from serialized state. The list
        /// comes from the constructor, and Translate(raw) fills each entry's Module and Track.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<InputOutputBinding> InputBindings
        {
            get
            {
                return inputBindings;
            }
            set
            {
                SetProperty(ref inputBindings, value);
            }
        }
        #endregion
        #region Ctors
        public IDE_49_2() : base()
        {
            // Translate(raw) overwrites this identifier with the value at raw[0] offset 3, so 39
            // holds only until a module is decoded.
            FunctionIdentificator = 39;
            // Both Translate methods index entries 0 and 1 directly, so replacing this with a list
            // of fewer than two entries makes them throw. By its label, entry 0 is the temperature
            // sensor input and entry 1 is the thermal model reset input.
            InputBindings = new List<InputOutputBinding>()
            {
                new InputOutputBinding("Wejście czujnika temperatury"),
                new InputOutputBinding("Wejście kasowania modelu cieplnego")
            };
        }
        #endregion
        #region Methods
        /// <summary>
        /// Needs at least six frames, since raw[5] is the last one read and raw[1] is skipped.
        /// raw[0] must reach index 14. The floats sit four bytes apart at offsets 1, 5, 9 and 13,
        /// running from raw[2] offset 9 through raw[5] offset 5.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            this.ModuleIdentificator = Translator.ToUInt16(raw[0], 1);
            this.FunctionIdentificator = Translator.ToUInt16(raw[0], 3);
            this.FunctionIndex = Translator.ToUInt16(raw[0], 5);

            // The config word packs flags: bit 0 is user visibility, bit 1 is enabled and bit 5 is
            // the temperature source. No other bits are decoded here.
            var config = Translator.ToUInt16(raw[0], 7);
            this.IsUserVisible = BitUtils.IsBitSet(config, 0);
            this.IsEnabled = BitUtils.IsBitSet(config, 1);

            this.TemperatureSource = BitUtils.IsBitSet(config, 5) ? (ushort)1 : (ushort)0;

            this.AsymmetryFactor = Translator.ToFloat(raw[2], 9);
            this.SolidShareFactor = Translator.ToFloat(raw[2], 13);
            this.BaseCurrentFactor = Translator.ToFloat(raw[3], 1);
            this.TemperatureParameter = Translator.ToFloat(raw[3], 5);
            this.TemperatureIncrement = Translator.ToFloat(raw[3], 9);
            this.TimeConstantT1 = Translator.ToFloat(raw[3], 13);
            this.TimeConstantT2 = Translator.ToFloat(raw[4], 1);
            this.ConstantElongationFactorT1 = Translator.ToFloat(raw[4], 5);
            this.ConstantElongationFactorT2 = Translator.ToFloat(raw[4], 9);
            this.BlockTemperature = Translator.ToFloat(raw[4], 13);
            this.SignalizationTemperature = Translator.ToFloat(raw[5], 1);
            this.ShutOffTemperature = Translator.ToFloat(raw[5], 5);

            // Each binding takes two single bytes from raw[0], module number then track: indices
            // 11 and 12 for entry 0, and 13 and 14 for entry 1.
            this.InputBindings[0].Module = (Byte)raw[0][11].LimitToRange(0, 255);
            this.InputBindings[0].Track = raw[0][12];
            this.InputBindings[1].Module = (Byte)raw[0][13].LimitToRange(0, 255);
            this.InputBindings[1].Track = raw[0][14];
        }
        /// <summary>
        /// Starts from a deep clone of Basis when one exists, otherwise from CreateNewBasis. It
        /// then overwrites only the offsets that Translate(raw) decodes, so every other byte keeps
        /// its value from that starting buffer.
        /// </summary>
        public override List<byte[]> Translate()
        {
            var result = this.Basis == null ? SafetyModuleBase.CreateNewBasis() : this.Basis.DeepClone();

            Translator.InsertUInt16(this.ModuleIdentificator, result[0], 1);
            Translator.InsertUInt16(this.FunctionIdentificator, result[0], 3);

            Translator.InsertUInt16(this.FunctionIndex, result[0], 5);

            // Reading the existing config word first and toggling only bits 0, 1 and 5 leaves
            // every other flag bit as the starting buffer had it.
            var config = Translator.ToUInt16(result[0], 7);
            config.ToggleBit(0, this.IsUserVisible);
            config.ToggleBit(1, this.IsEnabled);
            config.ToggleBit(5, this.TemperatureSource > 0);
            Translator.InsertUInt16(config, result[0], 7);
            Translator.InsertUInt16(config, result[0], 7);

            Translator.InsertFloat(this.AsymmetryFactor, result[2], 9);
            Translator.InsertFloat(this.SolidShareFactor, result[2], 13);
            Translator.InsertFloat(this.BaseCurrentFactor, result[3], 1);
            Translator.InsertFloat(this.TemperatureParameter, result[3], 5);
            Translator.InsertFloat(this.TemperatureIncrement, result[3], 9);
            Translator.InsertFloat(this.TimeConstantT1, result[3], 13);
            Translator.InsertFloat(this.TimeConstantT2, result[4], 1);
            Translator.InsertFloat(this.ConstantElongationFactorT1, result[4], 5);
            Translator.InsertFloat(this.ConstantElongationFactorT2, result[4], 9);
            Translator.InsertFloat(this.BlockTemperature, result[4], 13);
            Translator.InsertFloat(this.SignalizationTemperature, result[5], 1);
            Translator.InsertFloat(this.ShutOffTemperature, result[5], 5);

            // A Module that is not above zero is written as 0. Track bytes are copied as they
            // stand.
            result[0][11] = this.InputBindings[0].Module > 0 ? (byte)this.InputBindings[0].Module.LimitToRange(0, 255) : (byte)0;
            result[0][12] = this.InputBindings[0].Track;
            result[0][13] = this.InputBindings[1].Module > 0 ? (byte)this.InputBindings[1].Module.LimitToRange(0, 255) : (byte)0;
            result[0][14] = this.InputBindings[1].Track;

            return result;
        }
        #endregion
    }
}
