// Stand-in for AvalonEdit (not served here): a range of a document.
namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// A range of a document: Length characters from Offset.
    /// </summary>
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }
}
