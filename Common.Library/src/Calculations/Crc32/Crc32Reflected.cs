/*
 * Computes a 32-bit CRC with a right-shifting register for a model chosen per instance, the mirror
 * image of Crc32. The constructor stores the result of Crc32Model.GetReflectedCrcModel and builds
 * the table from it, and every compute method reads only that stored model. Bytes enter the low
 * end of the register, and bit 0 decides whether the polynomial is XORed in. The shift-register
 * routine preloads four bytes, low byte first, then shifts in the remaining bits at bit 31.
 */
namespace Common.Library.Calculations.Crc32
{
    public class Crc32Reflected
    {
        private Crc32Model crcModel;
        private uint[] crcTable;

        /// <summary>
        /// Bit 0 leads in this right-shifting form. As an instance field initializer, it is set
        /// before the constructor body builds the table.
        /// </summary>
        private readonly uint LOWBIT_MASK = 0x00000001;

        public Crc32Reflected(Crc32Model model)
        {
            this.crcModel = Crc32Model.GetReflectedCrcModel(model);
            CalculateCrcTable();
        }


        /// <summary>
        /// Each byte is XORed into the low eight bits, then eight right shifts follow, XORing in
        /// the polynomial whenever bit 0 was set.
        /// </summary>
        public uint Compute_Simple(byte[] bytes)
        {
            uint reg = crcModel.Initial;

            for (int i = 0; i < bytes.Length; ++i)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[i]) : bytes[i];
                reg ^= val;

                for (int j = 0; j < 8; ++j)
                {
                    if ((reg & LOWBIT_MASK) != 0)
                    {
                        reg = (reg >> 1) ^ crcModel.Polynomial;
                    }
                    else
                    {
                        reg >>= 1;
                    }
                }
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect32(reg) : reg;

            return reg ^ crcModel.FinalXor;
        }

        /// <summary>
        /// Entry d is d run through eight right shift/XOR steps. For d = 128 only the polynomial
        /// remains, so crcTable[128] equals crcModel.Polynomial.
        /// </summary>
        private void CalculateCrcTable()
        {
            crcTable = new uint[256];

            for (int divident = 0; divident < 256; ++divident)
            {
                uint curByte = (uint)divident;

                for (byte bit = 0; bit < 8; ++bit)
                {
                    if ((curByte & LOWBIT_MASK) != 0)
                    {
                        curByte >>= 1;
                        curByte ^= crcModel.Polynomial;
                    }
                    else
                    {
                        curByte >>= 1;
                    }
                }

                crcTable[divident] = curByte;
            }
        }

        /// <summary>
        /// Table form: the low byte after the input XOR indexes the table, the shift right by 8
        /// moves the upper 24 bits down, and the entry is XORed in.
        /// </summary>
        public uint Compute(byte[] bytes)
        {
            uint reg = crcModel.Initial;

            for (int i = 0; i < bytes.Length; ++i)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[i]) : bytes[i];
                reg ^= val;

                byte tblIdx = (byte)(reg & 0xFF);
                reg >>= 8;
                reg ^= crcTable[tblIdx];
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect32(reg) : reg;

            return reg ^ crcModel.FinalXor;
        }

        /// <summary>
        /// Preloads four bytes, then runs bytes.Length passes from index 4. Passes past the end
        /// shift in zeros, so arrays of four or more bytes finish with 32 zero bits.
        /// </summary>
        public uint Compute_Simple_ShiftReg(byte[] bytes)
        {
            uint shiftReg = GetInitialShiftRegister(bytes);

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

                // Bits go in least significant first, entering at bit 31 as bit 0 falls out.
                for (int bitIdx = 0; bitIdx <= 7; ++bitIdx)
                {
                    if ((shiftReg & LOWBIT_MASK) != 0)
                    {
                        shiftReg >>= 1;

                        if ((val & (1 << bitIdx)) != 0)
                        {
                            shiftReg |= 0x80000000;
                        }
                        else
                        {
                            shiftReg &= 0x7FFFFFFF;
                        }

                        shiftReg ^= crcModel.Polynomial;
                    }
                    else
                    {
                        shiftReg >>= 1;

                        if ((val & (1 << bitIdx)) != 0)
                        {
                            shiftReg |= 0x80000000;
                        }
                        else
                        {
                            shiftReg &= 0x7FFFFFFF;
                        }
                    }
                }
            }

            shiftReg = crcModel.ResultReflected ? CrcUtil.Reflect32(shiftReg) : shiftReg;

            return shiftReg ^ crcModel.FinalXor;
        }

        /// <summary>
        /// Packs the bytes low end first, the reverse of Crc32, with absent bytes as zero. Without
        /// input reflection, {0x01, 0x02, 0x03} gives 0x00030201.
        /// </summary>
        private uint GetInitialShiftRegister(byte[] bytes)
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

            uint initialWord = (uint)(fourthByte << 24 | thirdByte << 16 | secondByte << 8 | firstByte);

            return crcModel.Initial ^ initialWord;
        }

    }
}
