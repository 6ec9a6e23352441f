/*
 * Builds ladder diagrams through the editor's commands and checks what they compile to and store.
 * Add places an element with AddElementCommand and can name its signal. Rung lays a normally open
 * contact, a normally closed contact and a coil in columns 1, 3 and 5 of one row. Binaries are
 * compared with the instruction-list editor's output after the 24-byte preamble, and the store
 * file must reopen the same grid.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Base;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.Ladder.Requests;
using IxvoNix.Logic.ViewModels;
using Xunit;

namespace IxvoNix.Tests.Logic
{
    /// <summary>
    /// The ladder editor driven through its commands, as the view drives it.
    /// </summary>
    public class LadderTests
    {
        internal static void Add(LadderDiagramEditorViewModel editor, LadderElement element, int row, int column, string signal = null)
        {
            // CanExecute is asserted first, so an illegal placement fails the test at the point it
            // is made.
            Assert.True(editor.AddElementCommand.CanExecute(AddItemRequest.Create(element, row, column)));
            editor.AddElementCommand.Execute(AddItemRequest.Create(element, row, column));
            if (signal != null)
            {
                // Target is the same instance just placed, so the signal lands on the element now
                // in the grid.
                editor.ChangeElementDescritpionCommand.Execute(new ChangeDescriptionRequest { Type = DescriptionType.Signal, Target = element, Value = signal });
            }
        }

        private static LadderDiagramEditorViewModel Rung(int row)
        {
            var editor = new LadderDiagramEditorViewModel(InstructionListTests.Signals);
            // Columns 2 and 4 are left empty for the editor to join.
            Add(editor, new NormallyOpenContact(), row, 1, "%I0.0");
            Add(editor, new NormallyClosedContact(), row, 3, "%I0.1");
            Add(editor, new Coil(), row, 5, "%Q0.0");
            return editor;
        }

        [Fact]
        public void RungBuiltThroughTheCommandsCompilesAndUndoes()
        {
            var editor = Rung(0);
            string path = Path.GetTempFileName();

            // The contacts joined by the added connectors, the coil filled to the right rail.
            Assert.IsType<Connector>(editor.Program[0][2].Content);
            Assert.IsType<Filler>(editor.Program[0][23].Content);
            Assert.True(editor.WriteToFileBinary(path));
            var binary = File.ReadAllBytes(path);
            // Three elements give three records; the console output must show ANDN, the
            // instruction for the normally closed contact.
            Assert.Equal(24 + 3 * 8, binary.Length);
            Assert.Contains(editor.ConsoleMessages, m => m.Contains("ANDN"));

            // Two undos are needed before the coil is gone and one redo brings it back, so the
            // coil's placement is the second change undone.
            editor.UndoChangeCommand.Execute();
            editor.UndoChangeCommand.Execute();
            Assert.IsNotType<Coil>(editor.Program[0][5].Content);
            editor.RedoChangeCommand.Execute();
            Assert.IsType<Coil>(editor.Program[0][5].Content);
        }

        [Fact]
        public void OneContactAndOneCoilCompileToTheBytesOfTheirInstructionList()
        {
            var editor = new LadderDiagramEditorViewModel(InstructionListTests.Signals);
            Add(editor, new NormallyOpenContact(), 0, 1, "%I0.0");
            Add(editor, new Coil(), 0, 3, "%Q0.0");
            // The equivalent instruction list, compiled on its own, is the reference for the
            // ladder's records.
            var list = new InstructionListEditorViewModel(InstructionListTests.Signals) { UserCode = "PROGRAM main\nLD %I0.0\nST %Q0.0\nEND_PROGRAM\n" };
            string ladderPath = Path.GetTempFileName(), listPath = Path.GetTempFileName();

            Assert.True(editor.WriteToFileBinary(ladderPath), string.Join("; ", editor.ConsoleMessages));
            Assert.True(list.WriteToFileBinary(listPath));
            // Past the 24-byte preamble (the hash of each editor's own source) the records are equal.
            Assert.Equal(File.ReadAllBytes(listPath).Skip(24), File.ReadAllBytes(ladderPath).Skip(24));
        }

        [Theory]
        [InlineData(LadderDiagramEditorViewModel.NUMBER_OF_ROWS - 2)]
        [InlineData(LadderDiagramEditorViewModel.NUMBER_OF_ROWS - 1)]
        public void RungInTheLastRowsCompilesToItsInstructions(int row)
        {
            var editor = Rung(row);
            string path = Path.GetTempFileName();

            Assert.True(editor.WriteToFileBinary(path), string.Join("; ", editor.ConsoleMessages));
            Assert.Equal(24 + 3 * 8, File.ReadAllBytes(path).Length);
        }

        [Fact]
        public void CoilWiredStraightToTheRailCompiles()
        {
            var editor = new LadderDiagramEditorViewModel(InstructionListTests.Signals);
            // The coil sits in column 1 with no contact before it.
            Add(editor, new Coil(), 0, 1, "%Q0.0");
            string path = Path.GetTempFileName();

            Assert.True(editor.WriteToFileBinary(path), string.Join("; ", editor.ConsoleMessages));
            // A load of TRUE, then the store.
            Assert.Equal(24 + 2 * 8, File.ReadAllBytes(path).Length);
        }

        [Fact]
        public void StoreFileOpensWithTheSameDiagramAndNamesItsContent()
        {
            var editor = Rung(LadderDiagramEditorViewModel.NUMBER_OF_ROWS - 1);
            string store = Path.GetTempFileName();
            string binary = Path.GetTempFileName();
            Assert.True(editor.WriteToFileBinary(binary), string.Join("; ", editor.ConsoleMessages));
            Assert.True(editor.WriteToStoreFile(store));
            // Binary and store file carry the same preamble: the MD5 of the stored diagram.
            var preamble = File.ReadAllBytes(store).Take(24).ToArray();
            Assert.Equal(preamble, File.ReadAllBytes(binary).Take(24));
            // Bytes 8 to 23 of the preamble are compared with the 16-byte MD5 of empty input and
            // must differ, so the hash covers real diagram content.
            Assert.NotEqual(MD5.HashData(new byte[0]), preamble.Skip(8));

            // A counter with no signal is added after the first store, so the reopened grid must
            // also carry the new element type.
            Add(editor, new Counter("CTU"), 0, 9);
            Assert.True(editor.WriteToStoreFile(store));
            var opened = new LadderDiagramEditorViewModel(InstructionListTests.Signals);
            Assert.True(opened.ReadFromStoreFile(store));

            // Cells are compared by content type and signal, with null for empty cells.
            var cells = (LadderDiagramEditorViewModel e) => e.Program.SelectMany(r => r).Select(b => (b.Content?.GetType(), b.Content?.Signal));
            Assert.Equal(cells(editor), cells(opened));
        }
    }
}
