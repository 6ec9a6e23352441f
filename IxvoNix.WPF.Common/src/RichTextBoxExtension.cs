/*
 * Adds coloured text to the end of a RichTextBox's document.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxvoNix.WPF.Common
{
    public static class RichTextBoxExtension
    {
        public static void AppendText(this RichTextBox box, string text, Color color)
        {
            // Setting Text on an empty range at the end of the content inserts the new text there,
            // and the range then spans just that text.
            var  tr = new TextRange(box.Document.ContentEnd, box.Document.ContentEnd)
            {
                Text = text
            };
            
            // The colour is passed as its "#AARRGGBB" string, which the property's converter
            // parses into a brush.
            tr.ApplyPropertyValue(TextElement.ForegroundProperty, color.ToString());
        }
    }
}
