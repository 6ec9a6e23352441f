using System.Windows.Controls;
using System.Windows.Media;

namespace IxvoNix.Belroto.DataLineControl
{
    /// <summary>
    /// The label a cursor shows for one chart: a value with its unit, or a text.
    /// </summary>
    public class ValueIndicator : Border
    {
        public ValueIndicator(double value, string unit) : this($"{value:0.###} {unit}")
        {
        }

        public ValueIndicator(string text)
        {
            Background = Brushes.White;
            BorderBrush = Brushes.LightGray;
            BorderThickness = new System.Windows.Thickness(1);
            Child = new TextBlock { Text = text, Margin = new System.Windows.Thickness(2, 0, 2, 0) };
        }
    }
}
