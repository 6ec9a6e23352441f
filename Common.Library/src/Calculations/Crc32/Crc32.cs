/*
 * Computes a 32-bit CRC with one fixed model built from the constants below: polynomial
 * 0x04C11DB7, register starting at all ones, a final XOR of all ones, and both reflection flags
 * set. Like Crc16, it offers a bit-at-a-time loop, a table-driven loop, and a shift-register
 * division that preloads four bytes and shifts in trailing zeros. All three work left-shifted with
 * bit 31 leading. The model is a static field initializer, which C# runs before the static
 * constructor body, so the table built there sees the right polynomial.
 */
namespace Common.Library.Calculations.Crc32
{
    public static class Crc32
    {
        private const uint POLY_VALUE = 0x4c11db7;
        private const uint INITIAL_VALUE = 0xffffffff;
        private const uint FINAL_XOR_VALUE = 0xffffffff;
        private const bool IS_INPUT_REFLECTED = true;
        private const bool IS_OUTPUT_REFLECTED = true;

        /// <summary>
        /// This is bit 31. Its value before a left shift decides whether the polynomial is XORed
        /// in.
        /// </summary>
        private static readonly uint TOPBIT_MASK = 0x80000000;

        private static Crc32Model crcModel = new Crc32Model(POLY_VALUE, INITIAL_VALUE, FINAL_XOR_VALUE, IS_INPUT_REFLECTED,
            IS_OUTPUT_REFLECTED);

        private static uint[] crcTable;

        /// <summary>
        /// Each byte goes into the top eight bits of the register, then eight left shifts XOR in
        /// the polynomial whenever bit 31 was set.
        /// </summary>
        public static uint Compute_Simple(byte[] bytes)
        {
            uint reg = crcModel.Initial;

            for (int i = 0; i < bytes.Length; ++i)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[i]) : bytes[i];
                reg ^= (uint)val << 24;

                for (int j = 0; j < 8; ++j)
                {
                    if ((reg & TOPBIT_MASK) != 0)
                    {
                        reg = (reg << 1) ^ crcModel.Polynomial;
                    }
                    else
                    {
                        reg <<= 1;
                    }
                }
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect32(reg) : reg;

            return reg ^ crcModel.FinalXor;
        }

        /// <summary>
        /// Table form of Compute_Simple. After the input byte enters bits 24 to 31, those bits
        /// index the table entry standing for the eight steps of Compute_Simple. The shift left by
        /// 8 moves the lower 24 bits up, and the entry is XORed in.
        /// </summary>
        public static uint Compute(byte[] bytes)
        {
            uint reg = crcModel.Initial;

            for (int i = 0; i < bytes.Length; ++i)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[i]) : bytes[i];
                reg ^= (uint)val << 24;

                byte tblIdx = (byte)(reg >> 24);
                reg <<= 8;
                reg ^= crcTable[tblIdx];
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect32(reg) : reg;

            return reg ^ crcModel.FinalXor;
        }

        /// <summary>
        /// Long division over the whole message. The register is preloaded with the first four
        /// bytes XORed with the initial value, and the remaining bits are shifted in at bit 0.
        /// </summary>
        public static uint Compute_Simple_ShiftReg(byte[] bytes)
        {
            uint shiftReg = GetInitialShiftRegister(bytes);

            // Runs bytes.Length passes starting at index 4. Passes past the end shift in zero
            // bytes, so arrays of four or more bytes end with the 32 zero bits the division needs.
            for (int byteIdx = 4; byteIdx < bytes.Length + 4; ++byteIdx)
            {
                byte val;

                if (byteIdx < bytes.Length)
                {
                    val = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[byteIdx]) : bytes[byteIdx];
                }
                else
                {
                    val = 0;
                }

                // Bits go in most significant first, matching the left shift.
                for (int bitIdx = 7; bitIdx >= 0; --bitIdx)
                {
                    if ((shiftReg & TOPBIT_MASK) != 0)
                    {
                        shiftReg <<= 1;

                        if ((val & (1 << bitIdx)) != 0)
                        {
                            shiftReg |= 0x1;
                        }
                        else
                        {
                            shiftReg &= 0xFFFFFFFE;
                        }

                        shiftReg ^= crcModel.Polynomial;
                    }
                    else
                    {
                        shiftReg <<= 1;

                        if ((val & (1 << bitIdx)) != 0)
                        {
                            shiftReg |= 0x1;
                        }
                        else
                        {
                            shiftReg &= 0xFFFFFFFE;
                        }
                    }
                }
            }

            shiftReg = crcModel.ResultReflected ? CrcUtil.Reflect32(shiftReg) : shiftReg;

            return shiftReg ^ crcModel.FinalXor;
        }

        /// <summary>
        /// Packs the bytes big end first, with absent bytes as zero. For {0x01, 0x02, 0x03}, this
        /// model reflects them to 0x80, 0x40 and 0xC0, giving 0x8040C000 before the XOR with the
        /// initial value.
        /// </summary>
        private static uint GetInitialShiftRegister(byte[] bytes)
        {
            byte firstByte = 0;
            byte secondByte = 0;
            byte thirdByte = 0;
            byte fourthByte = 0;

            if (bytes.Length >= 1)
            {
                firstByte = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[0]) : bytes[0];
            }

            if (bytes.Length >= 2)
            {
                secondByte = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[1]) : bytes[1];
            }

            if (bytes.Length >= 3)
            {
                thirdByte = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[2]) : bytes[2];
            }

            if (bytes.Length >= 4)
            {
                fourthByte = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[3]) : bytes[3];
            }

            uint initialWord = (uint)(firstByte << 24 | secondByte << 16 | thirdByte << 8 | fourthByte);

            return crcModel.Initial ^ initialWord;
        }

        /// <summary>
        /// crcTable[d] is d &lt;&lt; 24 after eight shift/XOR steps. For d = 1, seven plain shifts
        /// reach 0x80000000 and the eighth gives 0x04C11DB7, the polynomial.
        /// </summary>
        private static void CalculateCrcTable()
        {
            crcTable = new uint[256];

            for (int divident = 0; divident < 256; divident += 1)
            {
                uint curByte = (uint)(divident << 24);

                for (byte bit = 0; bit < 8; ++bit)
                {
                    if ((curByte & TOPBIT_MASK) != 0)
                    {
                        curByte <<= 1;
                        curByte ^= crcModel.Polynomial;
                    }
                    else
                    {
                        curByte <<= 1;
                    }
                }

                crcTable[divident] = curByte;
            }
        }

        /// <summary>
        /// The runtime runs this before any Compute call reads the table.
        /// </summary>
        static Crc32()
        {
            CalculateCrcTable();
        }
    }
}
