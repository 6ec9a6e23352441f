/*
 * Computes a 16-bit CRC over a byte array with one shared model, the MODBUS entry of
 * Crc16Database, which the static constructor sets once. Three public static routines reach the
 * result by different routes: a bit-at-a-time loop, a table-driven loop over the 256-entry table
 * the static constructor builds, and a shift-register division that loads the first two bytes
 * directly and then feeds in zero bytes at the end. Each one reflects input bytes when the model
 * says so. Each one ends by optionally reflecting the 16-bit register and XORing in the model's
 * final value.
 */
using System;
using System.Collections.ObjectModel;

namespace Common.Library.Calculations.Crc16
{
    public class Crc16
    {
        private const UInt16 POLY_VALUE = 0x1021;
        private const UInt16 INITIAL_VALUE = 0;
        private const UInt16 FINAL_XOR_VALUE = 0;
        private const bool IS_INPUT_REFLECTED = true;
        private const bool IS_OUTPUT_REFLECTED = true;

        /// <summary>
        /// Every static method shares this model. The static constructor assigns it before building
        /// the table, because CalculateCrcTable reads its Polynomial.
        /// </summary>
        private static Crc16Model crcModel;
        /// <summary>
        /// Entry d holds d &lt;&lt; 8 after eight shift/XOR steps; Compute relies on it.
        /// </summary>
        private static UInt16[] crcTable;

        /// <summary>
        /// Treats the message as a long division. The register is preloaded with the first two
        /// bytes (reflected if the model says so) XORed with the initial value. Every remaining bit
        /// is then shifted in at bit 0, and the bit shifted out of bit 15 decides whether the
        /// polynomial is XORed in.
        /// </summary>
        public static UInt16 Compute_Simple_ShiftReg(byte[] bytes)
        {
            ushort shiftReg = GetInitialShiftRegister(bytes);

            // Runs bytes.Length passes. A pass whose index is past the array end shifts in a zero
            // byte, so for arrays of two or more bytes the last two passes append the 16 zero bits
            // the division needs. An empty array runs no passes.
            for (int byteIdx = 2; byteIdx < bytes.Length + 2; ++byteIdx)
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

                // Bits go in from most significant to least, the order the left shift expects.
                for (int bitIdx = 7; bitIdx >= 0; --bitIdx)
                {
                    if ((shiftReg & 0x8000) != 0)
                    {
                        shiftReg <<= 1;

                        if ((val & (1 << bitIdx)) != 0)
                            shiftReg |= 0x1; // Shift in 1
                        else
                            shiftReg &= 0xFFFE; // Shift in 0

                        shiftReg ^= crcModel.Polynomial;
                    }
                    else
                    {
                        shiftReg <<= 1;

                        if ((val & (1 << bitIdx)) != 0)
                            shiftReg |= 0x1; // Shift in 1
                        else
                            shiftReg &= 0xFFFE; // Shift in 0
                    }
                }
            }

            shiftReg = crcModel.ResultReflected ? CrcUtil.Reflect16(shiftReg) : shiftReg;

            return (ushort)(shiftReg ^ crcModel.FinalXor);
        }

        /// <summary>
        /// Example: with MODBUS input reflection, bytes {0x12, 0x34} become 0x48 and 0x2C, giving
        /// 0x482C, and XOR 0xFFFF yields 0xB7D3. Missing bytes count as zero, so short or empty
        /// arrays do not throw.
        /// </summary>
        private static UInt16 GetInitialShiftRegister(byte[] bytes)
        {
            byte firstByte, secondByte;

            if (bytes.Length >= 2)
            {
                firstByte = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[0]) : bytes[0];
                secondByte = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[1]) : bytes[1];
            }
            else if (bytes.Length == 1)
            {
                firstByte = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[0]) : bytes[0];
                secondByte = 0;
            }
            else
            {
                firstByte = 0;
                secondByte = 0;
            }

            UInt16 initialWord = (ushort)(firstByte << 8 | secondByte);
            return (ushort)(crcModel.Initial ^ initialWord);
        }


        /// <summary>
        /// Bit-at-a-time form. Each byte is XORed into the high byte, then eight left shifts
        /// follow, and each shift XORs in the polynomial when bit 15 was set before it.
        /// </summary>
        public static UInt16 Compute_Simple(byte[] bytes)
        {
            UInt16 reg = crcModel.Initial;

            for (int i = 0; i < bytes.Length; ++i)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[i]) : bytes[i];
                reg ^= (UInt16)(val << 8);

                for (int j = 0; j < 8; ++j)
                {
                    if ((reg & 0x8000) != 0)
                    {
                        reg = (UInt16)((reg << 1) ^ crcModel.Polynomial);
                    }
                    else
                    {
                        reg <<= 1;
                    }
                }
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect16(reg) : reg;

            return (ushort)(reg ^ crcModel.FinalXor);
        }

        /// <summary>
        /// crcTable[d] is d &lt;&lt; 8 run through eight shift/XOR steps. For d = 1, seven plain
        /// shifts reach 0x8000 and the eighth gives 0x0000 ^ 0x8005, so the MODBUS table holds
        /// 0x8005 at index 1.
        /// </summary>
        private static void CalculateCrcTable()
        {
            crcTable = new UInt16[256];

            for (UInt16 divident = 0; divident < 256; divident += 1)
            {
                UInt16 curByte = (UInt16)(divident << 8);

                for (byte bit = 0; bit < 8; ++bit)
                {
                    if ((curByte & 0x8000) != 0)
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
        /// Table-driven form of Compute_Simple. After the input byte is XORed into the high byte,
        /// that byte indexes the table entry standing for its eight shift/XOR steps. The left shift
        /// by 8 moves the low byte up, and the entry is XORed in.
        /// </summary>
        public static UInt16 Compute(byte[] bytes)
        {
            UInt16 reg = crcModel.Initial;

            for (int i = 0; i < bytes.Length; ++i)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[i]) : bytes[i];
                reg = (ushort)(reg ^ (val << 8));

                byte tblIdx = (byte)(reg >> 8);
                reg <<= 8;
                reg ^= crcTable[tblIdx];
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect16(reg) : reg;

            return (ushort)(reg ^ crcModel.FinalXor);
        }

        /// <summary>
        /// An instance method over the shared static table. The read-only wrapper keeps callers
        /// from changing entries that Compute reads.
        /// </summary>
        public ReadOnlyCollection<UInt16> GetCrcTable()
        {
            return Array.AsReadOnly(crcTable);
        }

        /// <summary>
        /// The order matters: the model must be set before CalculateCrcTable reads its polynomial.
        /// </summary>
        static Crc16()
        {
            crcModel = Crc16Database.CRC16_MODBUS;
            CalculateCrcTable();
        }
    }
}
