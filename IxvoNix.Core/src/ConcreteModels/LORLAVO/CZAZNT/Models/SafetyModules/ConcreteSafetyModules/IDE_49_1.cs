using Common.Library;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules
{
    /// <summary>
    /// Safety module responsible for the motor protection against high temperature symmetric and asymmetric loads. The module may be used for protecting motors, cables, transformers or other devices.
    /// The module measures currents of all three phases in high-current inputs of inner transducers and analogue inputs for outer transducers (different 3F-CT transducers).
    /// The transducer receives the optimal secondary current. Either one of the module's defined characteristics or a thermal profile characteristic of the specific device type will be used for the analysis of obtained information about phase currents.
    /// Moreover, the module has a possibility of using the external temperature sensor to facilitate the thermal current profile shifts.
    /// </summary>
    public class IDE_49_1 : SafetyModuleBase
    {
        private float symmetryFactor;

        /// <summary>
        /// It is a value multiplied by a negative sequence current value.The thermal model uses the following formula to calculate the heat losses: ∆Q = S (I 3 /I B ) 2 +(I 1 /I B ) 2, where: I 3 - negative current,I 1 - positive current,I B- load value,S - symmetry factor.
        /// </summary>
        public float SymmetryFactor { get { return symmetryFactor; } set { SetProperty(ref symmetryFactor, value); } }

        private float solidShareFactor;

        /// <summary>
        /// The alpha factor defines the largest percentage (K or alft%) of the model that can be defined as the heat that is immediately transferred to the motor after cooling.
        /// 100% means that motor will cool down to the surrounding temperature within other specified period.
        /// If the factor is smaller than required, a direct heat transfer is observed which results in depleting the thermal model exponentially, which is not recommended nowadays.
        ///If the factor equals 1, the current period cannot regenerate to 100% of the measured value when it is disrupted (because the thermal model would regenerate any decrease in the measured current value).</summary>
        public float SolidShareFactor { get { return solidShareFactor; } set { SetProperty(ref solidShareFactor, value); } }

        private ushort temperatureSource;

        /// <summary>
        /// Temperature source type where 0 is a calculated temperature from thermal model, 1 is measured value from 4–20 mA measurement inputs of the device.
        /// </summary>
        public ushort TemperatureSource { get { return temperatureSource; } set { SetProperty(ref temperatureSource, value); } }

        private float temperatureParameter;

        /// <summary>
        /// The temperature constant parameter (absolute or relative)( to obtain the temperature increment, the relative parameter is multiplied by the temperature increment parameter). If the temperature constant parameter is -0, only absolute parameter is considered.This parameter is relative value to ambient temperature.
        /// </summary>
        public float TemperatureParameter { get { return temperatureParameter; } set { SetProperty(ref temperatureParameter, value); } }

        private float temperatureIncrement = 0f;

        /// <summary>
        /// The temperature increment parameter. To obtain the temperature increment, the relative parameter is multiplied by the temperature increment parameter.
        /// If the temperature increment parameter is -0, relative parameter module is turned off.
        /// </summary>
        public float TemperatureIncrement { get { return temperatureIncrement; } set { SetProperty(ref temperatureIncrement, value); } }

        private float timeConstantT1;

        /// <summary>
        /// The time constant.It simulates the exponential heat response during the load is increased. 
        /// </summary>
        public float TimeConstantT1 { get { return timeConstantT1; } set { SetProperty(ref timeConstantT1, value); } }

        private float timeConstantT2;

        /// <summary>
        /// The time constant.It simulates the exponential cold response (confrontation to heat) if the load is removed.
        /// </summary>
        public float TimeConstantT2 { get { return timeConstantT2; } set { SetProperty(ref timeConstantT2, value); } }

        private float constantElongationFactor;

        /// <summary>
        /// The constant elongation factor which is the LRC to FLA ratio used for times dependent to overload.
        /// </summary>
        public float ConstantElongationFactor { get { return constantElongationFactor; } set { SetProperty(ref constantElongationFactor, value); } }

        private float blockTemperature;

        /// <summary>
        /// The block temperature in Celsius degrees is a boundary temperature value to which the thermal model is heated before the blocking.
        /// </summary>
        public float BlockTemperature { get { return blockTemperature; } set { SetProperty(ref blockTemperature, value); } }

        private float signalizationTemperature;

        /// <summary>
        /// The signalisation temperature in Celsius degrees is two degrees below the blocking heating.
        /// </summary>
        public float SignalizationTemperature { get { return signalizationTemperature; } set { SetProperty(ref signalizationTemperature, value); } }

        private float shutOffTemperature;

        /// <summary>
        /// The shut off temperature is a temperature value measured with temperature transducers.
        /// </summary>
        public float ShutOffTemperature { get { return shutOffTemperature; } set { SetProperty(ref shutOffTemperature, value); } }

        private float baseCurrentFactor;

        /// <summary>
        /// Correction factor that is used to multiply the base current value (current value used to calculate a heat difference value).
        /// </summary>
        public float BaseCurrentFactor { get { return baseCurrentFactor; } set { SetProperty(ref baseCurrentFactor, value); } }

        private IReadOnlyList<InputOutputBinding> inputBindings;

        /// <summary>
        /// Excluded from JSON, so the binding values travel only in bytes 11–14 of frame 0.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IReadOnlyList<InputOutputBinding> InputBindings
        {
            get { return inputBindings; }
            set { SetProperty(ref inputBindings, value); }
        }

        /// <summary>
        /// Uint of the module's identyficator in the internal library of modules
        /// </summary>
        public IDE_49_1() : base()
        {
            FunctionIdentificator = 12;
            // Translate indexes entries 0 and 1 directly, so this list must keep at least two
            // bindings in this order. Entry 0 is the temperature sensor input and entry 1 is the
            // thermal model reset input.
            InputBindings = new List<InputOutputBinding>() {
                new InputOutputBinding("Wejście czujnika temperatury"),
                new InputOutputBinding("Wejście kasowania modelu cieplnego")
            };
        }

        /// <summary>
        /// Fills the model from the device frames. The list must hold at least six frames, because
        /// index 5 is read. InputBindings must already hold two entries.
        /// </summary>
        public override void Translate(List<byte[]> raw)
        {
            base.Translate(raw);

            ModuleIdentificator = raw[0].ToUInt16(1);
            FunctionIdentificator = raw[0].ToUInt16(3);
            FunctionIndex = raw[0].ToUInt16(5);

            // Only bits 0, 1 and 5 are read here. Every other bit of the mask is left untouched on
            // write.
            ushort eventMask = raw[0].ToUInt16(7);
            IsUserVisible = eventMask.IsBitSet(0);
            IsEnabled = eventMask.IsBitSet(1);
            TemperatureSource = (ushort)(eventMask.IsBitSet(5) ? 1 : 0);

            SymmetryFactor = raw[2].ToFloat(9);
            SolidShareFactor = raw[2].ToFloat(13);

            BaseCurrentFactor = raw[3].ToFloat(1);
            TemperatureParameter = raw[3].ToFloat(5);
            TemperatureIncrement = raw[3].ToFloat(9);
            TimeConstantT1 = raw[3].ToFloat(13);

            TimeConstantT2 = raw[4].ToFloat(1);
            ConstantElongationFactor = raw[4].ToFloat(9);
            BlockTemperature = raw[4].ToFloat(13);

            SignalizationTemperature = raw[5].ToFloat(1);
            ShutOffTemperature = raw[5].ToFloat(5);

            // The module byte is stored 8 higher than Module. The clamp runs before the byte cast,
            // so a stored byte below 8 gives 0 instead of wrapping. For example, a stored 10 gives
            // Module 2.
            InputBindings[0].Module = (byte)(raw[0][11] - 8).LimitToRange(0, 255); // 1 channel
            InputBindings[0].Track = raw[0][12];
            InputBindings[1].Module = (byte)(raw[0][13] - 8).LimitToRange(0, 255);
            InputBindings[1].Track = raw[0][14];
        }

        public override List<byte[]> Translate()
        {
            // Works on a clone of the received frames, or on a new basis, so that unmodelled bytes
            // and mask bits keep their values.
            var bytes = Basis == null ? CreateNewBasis() : Basis.DeepClone();

            bytes[0].InsertUInt16(ModuleIdentificator, 1 /* Module identificator */);
            bytes[0].InsertUInt16(FunctionIdentificator, 3 /* Function identificator */);
            bytes[0].InsertUInt16(FunctionIndex, 5);

            ushort eventMask = bytes[0].ToUInt16(7);
            eventMask.ToggleBit(0, IsUserVisible);
            eventMask.ToggleBit(1, IsEnabled);
            eventMask.ToggleBit(5, TemperatureSource > 0);
            bytes[0].InsertUInt16(eventMask, 7);

            bytes[2].InsertFloat(SymmetryFactor, 9 /* Symmetry factor */);
            bytes[2].InsertFloat(SolidShareFactor, 13 /* Alpha share */);

            bytes[3].InsertFloat(BaseCurrentFactor, 1 /* Base current factor */);
            bytes[3].InsertFloat(TemperatureParameter, 5 /* Temperature parameter */);
            bytes[3].InsertFloat(TemperatureIncrement, 9 /* Temperature increment */);
            bytes[3].InsertFloat(TimeConstantT1, 13 /* Cooling constant t1 */);

            bytes[4].InsertFloat(TimeConstantT2, 1 /* Heat constant t2 */);
            bytes[4].InsertFloat(ConstantElongationFactor, 9 /* Constant elongation factor */);
            bytes[4].InsertFloat(BlockTemperature, 13 /* Block temperature */);

            bytes[5].InsertFloat(SignalizationTemperature, 1 /* Signalizzation temperature */);
            bytes[5].InsertFloat(ShutOffTemperature, 5 /* Disable temperature */);

            // Module 0 is written as 0, not 8, so an unbound input stays 0 and reads back as 0.
            // Any other value gets the +8 offset: Module 2 is written as 10, and values above 247
            // saturate at 255.
            bytes[0][11] = (byte)(InputBindings[0].Module > 0 ? (InputBindings[0].Module + 8).LimitToRange(0, 255) : 0); // 1 channel
            bytes[0][12] = InputBindings[0].Track;
            bytes[0][13] = (byte)(InputBindings[1].Module > 0 ? (InputBindings[1].Module + 8).LimitToRange(0, 255) : 0);
            bytes[0][14] = InputBindings[1].Track;

            return bytes;
        }
    }
}
