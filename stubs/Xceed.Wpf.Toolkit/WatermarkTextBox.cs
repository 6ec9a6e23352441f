// Stand-in for Extended.Wpf.Toolkit (not served here): WatermarkTextBox, a TextBox showing a hint while empty.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A TextBox that shows Watermark in grey while it is empty and not focused.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            nameof(Watermark), typeof(object), typeof(WatermarkTextBox), new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        private WatermarkAdorner _adorner;

        public WatermarkTextBox()
        {
            Loaded += (sender, e) => UpdateWatermark();
        }

        public object Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            UpdateWatermark();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            // The adorner layer exists once the box is in a window.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
            {
                return;
            }

            bool show = Watermark != null && string.IsNullOrEmpty(Text) && !IsKeyboardFocused;
            if (show && _adorner == null)
            {
                _adorner = new WatermarkAdorner(this);
                layer.Add(_adorner);
            }
            else if (!show && _adorner != null)
            {
                layer.Remove(_adorner);
                _adorner = null;
            }

            _adorner?.InvalidateVisual();
        }

        /// <summary>
        /// Draws the watermark text where the box's text would start.
        /// </summary>
        private sealed class WatermarkAdorner : Adorner
        {
            private readonly WatermarkTextBox _box;

            public WatermarkAdorner(WatermarkTextBox box)
                : base(box)
            {
                _box = box;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                // The watermark is drawn here as its ToString text in grey. The toolkit's
                // WatermarkTextBox presents Watermark as content through its template and
                // WatermarkTemplate, so an element or template given as the watermark renders
                // there but only as text in this stub.
                var text = new FormattedText(_box.Watermark?.ToString() ?? string.Empty, CultureInfo.CurrentCulture, _box.FlowDirection,
                    new Typeface(_box.FontFamily, _box.FontStyle, _box.FontWeight, _box.FontStretch), _box.FontSize, Brushes.Gray,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                var origin = new Point(
                    _box.BorderThickness.Left + _box.Padding.Left + 2,
                    Math.Max(0, (_box.ActualHeight - text.Height) / 2));
                drawingContext.DrawText(text, origin);
            }
        }
    }
}
