// Stand-in for AvalonEdit (not served here): the text an editor shows, changed by offset.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// The text of an editor; every change raises Changed.
    /// </summary>
    public class TextDocument
    {
        private string _text = string.Empty;

        public event EventHandler Changed;

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => _text.Length;

        public void Remove(int offset, int length) => Replace(offset, length, string.Empty);

        public void Replace(ISegment segment, string text) => Replace(segment.Offset, segment.Length, text);

        public void Replace(int offset, int length, string text)
        {
            Text = _text.Remove(offset, length).Insert(offset, text ?? string.Empty);
        }
    }
}
