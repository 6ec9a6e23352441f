// Stand-in for AvalonEdit (not served here): the text an editor shows, changed by offset.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// The text of an editor; every change raises Changed with the range it replaced.
    /// </summary>
    public class TextDocument
    {
        private string _text = string.Empty;

        public event EventHandler<DocumentChangeEventArgs> Changed;

        public string Text
        {
            get => _text;
            set => Replace(0, _text.Length, value);
        }

        public int TextLength => _text.Length;

        public void Insert(int offset, string text) => Replace(offset, 0, text);

        public void Remove(int offset, int length) => Replace(offset, length, string.Empty);

        public void Replace(ISegment segment, string text) => Replace(segment.Offset, segment.Length, text);

        public void Replace(int offset, int length, string text)
        {
            text ??= string.Empty;
            if (offset < 0 || length < 0 || offset + length > _text.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), $"{offset}+{length} is outside 0..{_text.Length}.");
            }

            _text = _text.Remove(offset, length).Insert(offset, text);
            Changed?.Invoke(this, new DocumentChangeEventArgs(offset, length, text));
        }
    }
}
