/*
 * Tests the instruction-list editor against a small fixed signal table instead of the database:
 * rule checks, compilation to the binary file, and the round trip through the store file. The
 * Signals table is shared with the ladder tests. Program builds a three-instruction program whose
 * store target each test chooses.
 */
using System.IO;
using System.Linq;
using IxvoNix.Logic.Models;
using IxvoNix.Logic.ViewModels;
using Xunit;

namespace IxvoNix.Tests.Logic
{
    /// <summary>
    /// The instruction-list editor: syntax check, compile to the binary file, store file.
    /// </summary>
    public class InstructionListTests
    {
        /// <summary>
        /// Signal table rows as the database holds them; outputs start at bit 500 of the memory.
        /// </summary>
        internal static readonly Memory[] Signals =
        {
            new Memory { ByteAddr_1 = "I0.0", ByteAddr_2 = "IB0", WordAddr = "IW0", DwordAddr = "ID0", Byte = 0, Bit = 0, Description = "Wejście 1" },
            new Memory { ByteAddr_1 = "I0.1", ByteAddr_2 = "IB0", WordAddr = "IW0", DwordAddr = "ID0", Byte = 0, Bit = 1, Description = "Wejście 2" },
            new Memory { ByteAddr_1 = "Q0.0", ByteAddr_2 = "QB0", WordAddr = "QW0", DwordAddr = "QD0", Byte = 64, Bit = 0, Description = "Wyjście 1" },
        };

        /// <summary>
        /// LD, AND and ST are three instructions, hence three 8-byte records in the binary.
        /// </summary>
        private static string Program(string store) => $"PROGRAM main\nLD %I0.0\nAND %I0.1\nST {store}\nEND_PROGRAM\n";

        [Fact]
        public void ProgramIsCheckedAndCompiledToTheBinaryFile()
        {
            var editor = new InstructionListEditorViewModel(Signals) { UserCode = Program("%Q0.0") };
            string path = Path.GetTempFileName();

            Assert.True(editor.ValidateProgram());
            Assert.True(editor.WriteToFileBinary(path));

            var binary = File.ReadAllBytes(path);
            // A 24-byte preamble, then one 8-byte record per instruction; the store writes byte 64.
            Assert.Equal(24 + 3 * 8, binary.Length);
            Assert.Equal(0, binary[0] & 0x03);
            // Byte 2 of the third record (ST) sits at 24 + 2 * 8 + 2 = 42 and holds 64, the Byte
            // of Q0.0 in Signals.
            Assert.Equal(64, binary[24 + 2 * 8 + 2]);
        }

        [Fact]
        public void BracketClosedRightAfterItsLastOperandCompilesLikeOneClosedOnTheNextLine()
        {
            string sameLine = Path.GetTempFileName(), nextLine = Path.GetTempFileName();
            // The two sources differ only in where the closing bracket stands. Skipping the first
            // 24 bytes leaves out the preamble, which differs because the texts differ.
            var editor = new InstructionListEditorViewModel(Signals) { UserCode = "PROGRAM main\nLD %I0.0\nAND(%I0.1\nOR %I0.0)\nST %Q0.0\nEND_PROGRAM\n" };
            var reference = new InstructionListEditorViewModel(Signals) { UserCode = "PROGRAM main\nLD %I0.0\nAND(%I0.1\nOR %I0.0\n)\nST %Q0.0\nEND_PROGRAM\n" };

            Assert.True(editor.WriteToFileBinary(sameLine), string.Join("; ", editor.ConsoleMessages));
            Assert.True(reference.WriteToFileBinary(nextLine));
            // Past the preamble (the hash of each source): LD, AND(, OR, ), ST alike.
            Assert.Equal(File.ReadAllBytes(nextLine).Skip(24), File.ReadAllBytes(sameLine).Skip(24));
        }

        [Theory]
        [InlineData("%Q9.0", "nie został znaleziony")]
        [InlineData("%I0.0", "przestrzeni wejść")]
        public void ProgramBreakingARuleIsRefused(string store, string message)
        {
            // Q9.0 is absent from Signals and I0.0 is an input, so storing to either must fail
            // with the matching message.
            var editor = new InstructionListEditorViewModel(Signals) { UserCode = Program(store) };

            Assert.False(editor.ValidateProgram());
            Assert.Contains(editor.ConsoleMessages, m => m.Contains(message));
        }

        [Fact]
        public void StoreFileOpensWithTheSameText()
        {
            var editor = new InstructionListEditorViewModel(Signals) { UserCode = Program("%Q0.0") };
            string path = Path.GetTempFileName();
            Assert.True(editor.WriteToStoreFile(path));

            // A fresh editor with the same table must read back the exact source text.
            var opened = new InstructionListEditorViewModel(Signals);
            Assert.True(opened.ReadFromStoreFile(path));

            Assert.Equal(editor.UserCode, opened.UserCode);
        }
    }
}
