using System;

namespace Common.Library.Calculations.Crc16
{
    /// <summary>
    /// One CRC-16 parameter set: polynomial without the x^16 term, initial value, final XOR and
    /// the reflection of input bytes and result.
    /// </summary>
    public class Crc16Model
    {
        public UInt16 Polynomial { get; }
        public UInt16 Initial { get; }
        public UInt16 FinalXor { get; }
        public bool InputReflected { get; }
        public bool ResultReflected { get; }

        public Crc16Model(UInt16 polynomial, UInt16 initial, UInt16 finalXor, bool inputReflected, bool resultReflected)
        {
            Polynomial = polynomial;
            Initial = initial;
            FinalXor = finalXor;
            InputReflected = inputReflected;
            ResultReflected = resultReflected;
        }

        /// <summary>
        /// The same CRC worked least-significant bit first: the register holds the reflected
        /// value, so polynomial and initial value are reflected, and a reflection the model asks
        /// for is already done by the shift direction (and one it does not ask for must be added).
        /// </summary>
        public static Crc16Model GetReflectedCrcModel(Crc16Model model)
        {
            return new Crc16Model(CrcUtil.Reflect16(model.Polynomial), CrcUtil.Reflect16(model.Initial), model.FinalXor,
                !model.InputReflected, !model.ResultReflected);
        }
    }
}
