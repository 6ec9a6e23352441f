// Stand-in for AvalonEdit (not served here): what one change of a document replaced.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// One change: RemovalLength characters at Offset were replaced by InsertedText.
    /// </summary>
    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, int removalLength, string insertedText)
        {
            Offset = offset;
            RemovalLength = removalLength;
            InsertedText = insertedText;
        }

        public int Offset { get; }

        public int RemovalLength { get; }

        public string InsertedText { get; }

        public int InsertionLength => InsertedText.Length;
    }
}
