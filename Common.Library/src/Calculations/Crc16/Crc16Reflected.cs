/*
 * Computes a 16-bit CRC with a right-shifting register, bit 0 leading, for a model chosen per
 * instance. The constructor stores the model returned by Crc16Model.GetReflectedCrcModel and
 * builds a 256-entry table from that stored model, so both depend on the conversion. The
 * bit-at-a-time, table-driven and shift-register routines mirror those in Crc16 with shift
 * direction, masks and byte positions swapped: input bytes enter the low byte, and the polynomial
 * is XORed in when bit 0 falls out. Instances keep no state beyond the model and table, so calls
 * can be repeated in any order.
 */
using System;
using System.Collections.ObjectModel;

namespace Common.Library.Calculations.Crc16
{
    public class Crc16Reflected
    {
        private Crc16Model crcModel;
        private UInt16[] crcTable;

        public Crc16Reflected(Crc16Model model)
        {
            // The conversion has to come first, because CalculateCrcTable and every compute method
            // read this field, never the caller's model.
            this.crcModel = Crc16Model.GetReflectedCrcModel(model);
            CalculateCrcTable();
        }

        public UInt16 Compute_Simple_ShiftReg(byte[] bytes)
        {
            ushort shiftReg = GetInitialShiftRegister(bytes);

            // Uses the same pass count as Crc16: bytes.Length passes, with indices at or past the
            // end shifting in zeros.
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

                // Bits go in least significant first, entering at bit 15 while bit 0 falls out and
                // decides the XOR.
                for (int bitIdx = 0; bitIdx <= 7; ++bitIdx)
                {
                    if ((shiftReg & 0x0001) != 0)
                    {
                        shiftReg >>= 1;

                        if ((val & (1 << bitIdx)) != 0)
                            shiftReg |= 0x8000; // Shift in 1
                        else
                            shiftReg &= 0x7FFF; // Shift in 0

                        shiftReg ^= crcModel.Polynomial;
                    }
                    else
                    {
                        shiftReg >>= 1;

                        if ((val & (1 << bitIdx)) != 0)
                            shiftReg |= 0x8000; // Shift in 1
                        else
                            shiftReg &= 0x7FFF; // Shift in 0
                    }
                }
            }

            shiftReg = crcModel.ResultReflected ? CrcUtil.Reflect16(shiftReg) : shiftReg;

            return (ushort)(shiftReg ^ crcModel.FinalXor);
        }

        /// <summary>
        /// Packs the first byte low and the second high, the reverse of Crc16. Without input
        /// reflection, {0x12, 0x34} gives 0x3412 before the initial value is XORed in. Missing
        /// bytes count as zero.
        /// </summary>
        private UInt16 GetInitialShiftRegister(byte[] bytes)
        {
            byte first, second;

            if (bytes.Length >= 2)
            {
                first = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[0]) : bytes[0];
                second = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[1]) : bytes[1];
            }
            else if (bytes.Length == 1)
            {
                first = crcModel.InputReflected ? CrcUtil.Reflect8(bytes[0]) : bytes[0];
                second = 0;
            }
            else
            {
                first = 0;
                second = 0;
            }

            UInt16 initialWord = (ushort)(second << 8 | first);
            return (ushort)(crcModel.Initial ^ initialWord);
        }

        /// <summary>
        /// Each byte is XORed into the low byte, then eight right shifts follow, and each XORs in
        /// the polynomial when bit 0 was set before the shift.
        /// </summary>
        public UInt16 Compute_Simple(byte[] bytes)
        {
            UInt16 reg = crcModel.Initial;

            foreach (byte inByte in bytes)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(inByte) : inByte;
                reg ^= val;

                for (int j = 0; j < 8; ++j)
                {
                    if ((reg & 0x0001) != 0)
                    {
                        reg = (UInt16)((reg >> 1) ^ crcModel.Polynomial);
                    }
                    else
                    {
                        reg >>= 1;
                    }
                }
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect16(reg) : reg;

            return (ushort)(reg ^ crcModel.FinalXor);
        }

        /// <summary>
        /// Entry d is d run through eight right shift/XOR steps. For d = 128, seven plain shifts
        /// reach 0x0001 and the eighth leaves just the polynomial, so crcTable[128] equals
        /// crcModel.Polynomial.
        /// </summary>
        private void CalculateCrcTable()
        {
            crcTable = new ushort[256];

            for (int divident = 0; divident < 256; ++divident)
            {
                UInt16 curByte = (UInt16)divident;

                for (byte bit = 0; bit < 8; ++bit)
                {
                    if ((curByte & 0x0001) != 0)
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
        /// Table form of Compute_Simple. The low byte after the input XOR indexes the table, the
        /// shift right by 8 moves the high byte down, and the entry is XORed in.
        /// </summary>
        public UInt16 Compute(byte[] bytes)
        {
            UInt16 reg = crcModel.Initial;

            foreach (byte inByte in bytes)
            {
                byte val = crcModel.InputReflected ? CrcUtil.Reflect8(inByte) : inByte;
                reg ^= val;

                byte tblIdx = (byte)(reg & 0xFF);
                reg >>= 8;
                reg ^= crcTable[tblIdx];
            }

            reg = crcModel.ResultReflected ? CrcUtil.Reflect16(reg) : reg;

            return (ushort)(reg ^ crcModel.FinalXor);

        }

        /// <summary>
        /// Returns a read-only view of this instance's table.
        /// </summary>
        public ReadOnlyCollection<UInt16> GetCrcTable()
        {
            return Array.AsReadOnly(crcTable);
        }
    }
}
