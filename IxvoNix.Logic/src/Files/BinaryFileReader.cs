/*
 * Reads packed eight-byte instruction records from a binary file and unpacks them into Instruction
 * objects. ReadInstruction and ReadInstructions share one BinaryReader, so each continues from
 * wherever the other stopped. Reading begins at the start of the file with no header skipped.
 * DecodeInstructionIntoByteArray reverses the bit layout that BinaryFileWriter packs.
 */
using IxvoNix.Logic.Instructions.Base;
using IxvoNix.Logic.Instructions.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using Common.Library;

namespace IxvoNix.Logic.Files
{
    public class BinaryFileReader : IDisposable
    {
        private const int CODED_INSTRUCTION_BYTES_COUNT = 8;
        private readonly BinaryReader _reader;

        private BinaryFileReader(string filePath)
        {
            _reader = new BinaryReader(File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.None));
        }

        public static BinaryFileReader Create(string filePath)
        {
            return new BinaryFileReader(filePath);
        }

        public IInstruction ReadInstruction()
        {
            var encodedInstruction = _reader.ReadBytes(CODED_INSTRUCTION_BYTES_COUNT);

            // A short read means end of file or a trailing partial record; those bytes are dropped
            // and null is returned.
            if (encodedInstruction.Length != CODED_INSTRUCTION_BYTES_COUNT)
                return null;

            return DecodeInstructionIntoByteArray(encodedInstruction);
        }

        /// <summary>
        /// Lazy iterator: bytes are read only during enumeration, which stops at the first block
        /// shorter than eight bytes.
        /// </summary>
        public IEnumerable<IInstruction> ReadInstructions()
        {
            byte[] encodedInstruction;

            do
            {
                encodedInstruction = _reader.ReadBytes(CODED_INSTRUCTION_BYTES_COUNT);

                if (encodedInstruction.Length != CODED_INSTRUCTION_BYTES_COUNT)
                    yield break;

                yield return DecodeInstructionIntoByteArray(encodedInstruction);

            } while (encodedInstruction.Length == CODED_INSTRUCTION_BYTES_COUNT);
        }

        private IInstruction DecodeInstructionIntoByteArray(byte[] encodedInstruction)
        {
            var code = encodedInstruction[0] & 0x1F;

            // Bit 7 of byte 0 means Negated for codes outside 18 to 21 and TrueOnly inside that
            // range, so the two never both come out true.
            var negated = (code < 18 || code > 21) && BitUtils.IsBitSet(encodedInstruction[0], 7);
            var trueOnly = code >= 18 && code <= 21 && BitUtils.IsBitSet(encodedInstruction[0], 7);

            // Argument takes bytes 2 to 4 as its low 24 bits and the low nibble of byte 5 as bits
            // 24 to 27; the high nibble of byte 5 is Index. Bytes 34 12 00 25 give Argument
            // 0x05001234 and Index 2; bytes 6 and 7 are not read.
            var argInt = encodedInstruction[2] & 0xFF;
            argInt |= (encodedInstruction[3] & 0xFF) << 8;
            argInt |= (encodedInstruction[4] & 0xFF) << 16;
            argInt |= (encodedInstruction[5] & 0x0F) << 24;

            var indexInt = (encodedInstruction[5] & 0xF0) >> 4;

            return new Instruction
            {
                Code = code,
                Negated = negated,
                Bracket = BitUtils.IsBitSet(encodedInstruction[0], 6),
                Type = encodedInstruction[1] & 0x1F,
                HasLabel = BitUtils.IsBitSet(encodedInstruction[1], 7),
                Const = BitUtils.IsBitSet(encodedInstruction[1], 6),
                TrueOnly = trueOnly,
                Argument = argInt,
                Index = indexInt
            };
        }

        public void Dispose()
        {
            try
            {
                _reader.Dispose();
            }
            catch (Exception) { }
        }
    }
}
