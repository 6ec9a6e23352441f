using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxvoNix.Belroto.DataLineControl
{
    /// <summary>
    /// A measuring cursor: a vertical line as high as the chart canvas, placed at a canvas x, with
    /// the time at its top and one value label per chart beside it (left of a left cursor, right of
    /// a right one). A selected cursor is drawn in red.
    /// </summary>
    public class DataLine : Canvas
    {
        private readonly Line _line = new Line();
        private Brush _stroke = Brushes.Pink;
        private bool _isSelected;

        public DataLine()
        {
            _line.SetBinding(Line.Y2Property, new Binding(nameof(Height)) { Source = this });
            _line.Stroke = _stroke;
            Children.Add(_line);
        }

        public Brush Stroke
        {
            get => _stroke;
            set { _stroke = value; _line.Stroke = _isSelected ? Brushes.Red : value; }
        }

        public double StrokeThickness
        {
            get => _line.StrokeThickness;
            set => _line.StrokeThickness = value;
        }

        /// <summary>
        /// The canvas the cursor is shown on.
        /// </summary>
        public Canvas ParentCanvas { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; _line.Stroke = value ? Brushes.Red : _stroke; }
        }

        /// <summary>
        /// True while the mouse drags this cursor.
        /// </summary>
        public bool Dragable { get; set; }

        public void SetPosition(double x) => SetLeft(this, x);

        public double GetPosition() => GetLeft(this);

        /// <summary>
        /// Shows a time given in days (the unit of the plots' time axes) as milliseconds.
        /// </summary>
        public void AddTimeDescription(double time)
        {
            var text = new TextBlock { Text = $"{TimeSpan.FromDays(time).TotalMilliseconds:0.###} ms", Background = Brushes.White };
            SetLeft(text, 3);
            SetTop(text, 0);
            Children.Add(text);
        }

        public void AddDataDescription(ValueIndicator indicator, double top, bool isLeft)
        {
            SetTop(indicator, top);
            if (isLeft)
                SetRight(indicator, 3);
            else
                SetLeft(indicator, 3);
            Children.Add(indicator);
        }
    }
}
