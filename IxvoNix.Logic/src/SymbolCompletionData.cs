/*
 * Builds autocomplete entries for memory symbols in the code editor. Each entry shows the symbol
 * description as its text and classifies the symbol by its address letter to choose a label and a
 * shared letter icon. Accepting an entry inserts the percent-prefixed address followed by the
 * description as an inline comment.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using IxvoNix.Logic.Models;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxvoNix.Logic
{
    public class SymbolCompletionData : ICompletionData
    {
        #region Private

        readonly Memory _cell;

        /// <summary>
        /// Created once when the type is first used and shared by every entry of the same kind.
        /// </summary>
        static ImageSource _inputSymbol = CreateBitmapForText("I");
        static ImageSource _outputSymbol = CreateBitmapForText("Q");
        static ImageSource _memorySymbol = CreateBitmapForText("M");

        #endregion

        #region Public

        public ImageSource Image { get; }
        public string Text { get; }
        public object Content => Text;
        public object Description { get; }
        public double Priority { get; }

        #endregion

        public SymbolCompletionData(Memory cell, double priority)
        {
            _cell = cell;

            Text = cell.Description;
            Priority = priority;

            (object targetTypeDescription, ImageSource image) = ExtractMemoryCellTargetType(cell);

            Description = targetTypeDescription;
            Image = image;
        }

        #region Private

        (string, ImageSource) ExtractMemoryCellTargetType(Memory cell)
        {
            // Checks I, then Q, then M with case-sensitive Contains; the first match wins, so the
            // order decides when an address contains more than one letter.
            if (cell.ByteAddr_1.Contains("I"))
            {
                return ("Wejście", _inputSymbol);
            }

            if (cell.ByteAddr_1.Contains("Q"))
            {
                return ("Wyjście", _outputSymbol);
            }

            if (cell.ByteAddr_1.Contains("M"))
            {
                return ("Pamięć", _memorySymbol);
            }

            // An address with none of the letters gets an empty description and no icon.
            return (string.Empty, null);
        }

        #endregion

        #region Public

        public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
        {
            // Removes the single character just before the completion segment, then inserts the
            // symbol reference; for example address I0.0 with description Start is inserted as
            // %I0.0 (* Start *).
            textArea.Document.Remove(completionSegment.Offset - 1, 1);
            textArea.Document.Replace(completionSegment, $"%{_cell.ByteAddr_1} (* {_cell.Description} *)");
        }

        #endregion

        // https://stackoverflow.com/questions/42785293/get-bitmap-with-text-wpf
        static ImageSource CreateBitmapForText(string text)
        {
            // The zeroed buffer gives a fully transparent 32x32 Pbgra32 background with a stride
            // of 1024 bytes.
            byte[] bmp = new byte[256 * 1024];

            var bitmapSource = BitmapSource.Create(32, 32, 0, 0, PixelFormats.Pbgra32, null, bmp, 1024);
            DrawingVisual vis = new DrawingVisual();
            using (var dc = vis.RenderOpen())
            {
                dc.DrawImage(bitmapSource, new Rect(0, 0, 23, 32));
                // Draws the letter in black Arial at size 32 from the top-left corner with 2
                // pixels per DIP; the result is a vector DrawingImage.
                dc.DrawText(new FormattedText(text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 32, Brushes.Black, 2), new Point(0, 0));
            }
            var image = new DrawingImage(vis.Drawing);
            return image;
        }
    }
}
