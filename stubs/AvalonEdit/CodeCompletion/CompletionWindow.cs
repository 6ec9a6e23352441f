// Stand-in for AvalonEdit (not served here): the completion pop-up opened at the caret.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>
    /// A pop-up under the caret holding a CompletionList. The text area keeps the keyboard: typing
    /// narrows the list, Up/Down choose, Enter/Tab or a double click call the chosen entry's
    /// Complete with the range typed since the window opened, Escape closes it.
    /// </summary>
    public class CompletionWindow : Popup
    {
        private readonly TextArea _textArea;
        private AnchoredSegment _segment;
        private bool _completing;

        public CompletionWindow(TextArea textArea)
        {
            _textArea = textArea ?? throw new ArgumentNullException(nameof(textArea));
            CompletionList = new CompletionList();
            CompletionList.MouseDoubleClick += (sender, e) => Complete(e);
            Child = CompletionList;
            StaysOpen = false;
            PlacementTarget = textArea.TextBox;
            Placement = PlacementMode.Bottom;
        }

        public CompletionList CompletionList { get; }

        public int StartOffset => _segment?.Offset ?? _textArea.TextBox.CaretIndex;

        public int EndOffset => _segment?.EndOffset ?? _textArea.TextBox.CaretIndex;

        public void Show()
        {
            int caret = _textArea.TextBox.CaretIndex;
            _segment = new AnchoredSegment(_textArea.Document, caret);
            _textArea.Document.Changed += Document_Changed;
            _textArea.TextBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            PlacementRectangle = _textArea.TextBox.GetRectFromCharacterIndex(caret);
            CompletionList.SelectItem(string.Empty);
            IsOpen = true;
        }

        public void Close() => IsOpen = false;

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _textArea.Document.Changed -= Document_Changed;
            _textArea.TextBox.PreviewKeyDown -= TextBox_PreviewKeyDown;
            _segment?.Detach();
        }

        private void Complete(EventArgs e)
        {
            if (CompletionList.SelectedItem is ICompletionData data)
            {
                _completing = true;
                data.Complete(_textArea, _segment, e);
            }

            Close();
        }

        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            if (_completing)
            {
                return;
            }

            // Editing before the range ends the completion; typing inside it narrows the list.
            if (e.Offset < _segment.Offset)
            {
                Close();
                return;
            }

            CompletionList.SelectItem(_textArea.Document.Text.Substring(_segment.Offset, _segment.Length));
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    CompletionList.SelectedIndex = Math.Max(0, CompletionList.SelectedIndex - 1);
                    break;
                case Key.Down:
                    CompletionList.SelectedIndex = Math.Min(CompletionList.Items.Count - 1, CompletionList.SelectedIndex + 1);
                    break;
                case Key.Enter:
                case Key.Tab:
                    Complete(e);
                    break;
                case Key.Escape:
                    Close();
                    break;
                default:
                    return;
            }

            if (CompletionList.SelectedItem != null)
            {
                CompletionList.ScrollIntoView(CompletionList.SelectedItem);
            }

            e.Handled = true;
        }
    }
}
