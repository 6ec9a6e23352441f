// Stand-in for AvalonEdit (not served here): the text editor control, a TextArea with editing commands.
using System.Windows.Controls;
using System.Windows.Data;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>
    /// A code editor: its Text and Document are the TextArea's, its ContextMenu shows over the
    /// text, and Undo/Redo/Cut/Copy/Paste act on the text. SyntaxHighlighting is held, not drawn.
    /// </summary>
    public class TextEditor : UserControl
    {
        public TextEditor()
        {
            TextArea = new TextArea();
            // Without this the TextBox would show its own menu instead of the editor's.
            TextArea.TextBox.SetBinding(ContextMenuProperty, new Binding(nameof(ContextMenu)) { Source = this });
            Content = TextArea;
        }

        public TextArea TextArea { get; }

        public TextDocument Document => TextArea.Document;

        public string Text
        {
            get => Document.Text;
            set => Document.Text = value;
        }

        public int CaretOffset
        {
            get => TextArea.TextBox.CaretIndex;
            set => TextArea.TextBox.CaretIndex = value;
        }

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        public bool Undo() => TextArea.TextBox.Undo();

        public bool Redo() => TextArea.TextBox.Redo();

        public void Cut() => TextArea.TextBox.Cut();

        public void Copy() => TextArea.TextBox.Copy();

        public void Paste() => TextArea.TextBox.Paste();
    }
}
