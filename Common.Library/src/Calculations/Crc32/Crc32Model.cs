namespace Common.Library.Calculations.Crc32
{
    /// <summary>
    /// One CRC-32 parameter set: polynomial without the x^32 term, initial value, final XOR and
    /// the reflection of input bytes and result.
    /// </summary>
    public class Crc32Model
    {
        public uint Polynomial { get; }
        public uint Initial { get; }
        public uint FinalXor { get; }
        public bool InputReflected { get; }
        public bool ResultReflected { get; }

        public Crc32Model(uint polynomial, uint initial, uint finalXor, bool inputReflected, bool resultReflected)
        {
            Polynomial = polynomial;
            Initial = initial;
            FinalXor = finalXor;
            InputReflected = inputReflected;
            ResultReflected = resultReflected;
        }

        /// <summary>
        /// The same CRC worked least-significant bit first (see Crc16Model.GetReflectedCrcModel).
        /// </summary>
        public static Crc32Model GetReflectedCrcModel(Crc32Model model)
        {
            return new Crc32Model(CrcUtil.Reflect32(model.Polynomial), CrcUtil.Reflect32(model.Initial), model.FinalXor,
                !model.InputReflected, !model.ResultReflected);
        }
    }
}
