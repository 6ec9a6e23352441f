/*
 * Packs instructions into eight-byte records and writes them to a file, optionally after a 24-byte
 * preamble of hash and flag bytes. The constructor truncates an existing file or creates a new
 * one, so any previous content is lost as soon as Create returns. Both Write overloads share
 * EncodeInstructionIntoByteArray, whose bit layout BinaryFileReader reverses.
 */
using IxvoNix.Logic.Instructions.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using Common.Library;

namespace IxvoNix.Logic.Files
{
    public class BinaryFileWriter : IDisposable
    {
        /// <summary>
        /// Exact size that the preamble passed to the second Write overload must have.
        /// </summary>
        private const int FILE_PREAMBLE_LENGTH = 24;

        /// <summary>
        /// Bits of the preamble's first byte that hold the program type (the EditorType value).
        /// </summary>
        public const int LADDER_SOURCE_FLAGS_BIT_I = 0;
        public const int LADDER_SOURCE_FLAGS_BIT_II = 1;
        private readonly BinaryWriter _writer;

        private BinaryFileWriter(string filePath)
        {
            var fileMode = File.Exists(filePath) ? FileMode.Truncate : FileMode.CreateNew;
            _writer = new BinaryWriter(File.Open(filePath, fileMode, FileAccess.Write, FileShare.None));
        }

        public static BinaryFileWriter Create(string filePath)
        {
            return new BinaryFileWriter(filePath);
        }

        public void Write(IEnumerable<IInstruction> instructions)
        {
            foreach (var instruction in instructions)
            {
                var encodedInstruction = EncodeInstructionIntoByteArray(instruction);
                _writer.Write(encodedInstruction);
            }
        }

        public void Write(IEnumerable<IInstruction> instructions, byte[] hashAndFlagsArray)
        {
            // Any other length throws before a single byte of this call reaches the file.
            if (hashAndFlagsArray.Length != FILE_PREAMBLE_LENGTH)
                throw new ArgumentException("Hash array has invalid lenght.");

            _writer.Write(hashAndFlagsArray);

            foreach (var instruction in instructions)
            {
                var encodedInstruction = EncodeInstructionIntoByteArray(instruction);
                _writer.Write(encodedInstruction);
            }
        }

        private byte[] EncodeInstructionIntoByteArray(IInstruction instruction)
        {
            // Bytes 6 and 7 are left zero in every record.
            byte[] instructionBuffer = new byte[8];

            instructionBuffer[0] |= (byte)(instruction.Code & 0x3F);
            // The reader takes bit 7 as TrueOnly for codes 18 to 21, so either flag sets it.
            BitUtils.ToggleBit(ref instructionBuffer[0], 7, instruction.Negated || instruction.TrueOnly);
            BitUtils.ToggleBit(ref instructionBuffer[0], 6, instruction.Bracket);

            instructionBuffer[1] |= (byte)(instruction.Type & 0x3F);
            BitUtils.ToggleBit(ref instructionBuffer[1], 7, instruction.HasLabel);
            BitUtils.ToggleBit(ref instructionBuffer[1], 6, instruction.Const);

            // Argument is split low byte first over bytes 2 to 4, and its bits 24 to 27 go to the
            // low nibble of byte 5; the shift there uses FILE_PREAMBLE_LENGTH, whose value is 24.
            // Argument 0x05001234 gives 34 12 00 05.
            instructionBuffer[2] = (byte)(instruction.Argument & 0xFF);
            instructionBuffer[3] = (byte)((instruction.Argument >> 8) & 0xFF);
            instructionBuffer[4] = (byte)((instruction.Argument >> 16) & 0xFF);
            instructionBuffer[5] = (byte)((instruction.Argument >> FILE_PREAMBLE_LENGTH) & 0x0F);

            // Index fills the high nibble; in the default unchecked context the byte cast drops
            // everything above bit 7, so only Index's low four bits survive. With Index 2, byte 5
            // becomes 0x25.
            instructionBuffer[5] |= (byte)(instruction.Index << 4);

            return instructionBuffer;
        }

        public void Dispose()
        {
            try
            {
                _writer.Dispose();
            }
            catch (Exception) { }
        }
    }
}
