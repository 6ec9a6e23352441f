// Stand-in for AvalonEdit (not served here): the completion range, moved along with changes of the document.
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    /// <summary>
    /// A range that follows the text around it: text inserted at its end extends it, text removed
    /// before it moves it, as AvalonEdit's anchored segments do.
    /// </summary>
    internal sealed class AnchoredSegment : ISegment
    {
        private readonly TextDocument _document;

        public AnchoredSegment(TextDocument document, int offset)
        {
            _document = document;
            Offset = EndOffset = offset;
            _document.Changed += Document_Changed;
        }

        public int Offset { get; private set; }

        public int EndOffset { get; private set; }

        public int Length => EndOffset - Offset;

        public void Detach() => _document.Changed -= Document_Changed;

        private void Document_Changed(object sender, DocumentChangeEventArgs e)
        {
            Offset = Move(Offset, e, false);
            EndOffset = Move(EndOffset, e, true);
        }

        private static int Move(int position, DocumentChangeEventArgs e, bool afterInsertion)
        {
            if (position < e.Offset)
            {
                return position;
            }

            if (position > e.Offset + e.RemovalLength)
            {
                return position - e.RemovalLength + e.InsertionLength;
            }

            return afterInsertion ? e.Offset + e.InsertionLength : e.Offset;
        }
    }
}
