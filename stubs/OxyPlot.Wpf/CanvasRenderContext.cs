// Stand-in for OxyPlot.Wpf (not served here): the render context that draws a PlotModel with WPF shapes.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Draws OxyPlot's lines, polygons, ellipses and texts as WPF shapes and text blocks on a canvas.
    /// Shapes are clipped to the clipping rectangle OxyPlot sets; images are not drawn.
    /// </summary>
    public class CanvasRenderContext : ClippingRenderContext
    {
        private readonly Canvas _canvas;
        private OxyRect? _clip;

        public CanvasRenderContext(Canvas canvas)
        {
            _canvas = canvas;
            RendersToScreen = true;
        }

        /// <summary>
        /// The edgeRenderingMode and lineJoin arguments are ignored in this stub, so lines are
        /// always anti-aliased and use WPF's default join, unlike OxyPlot.Wpf, which applies both
        /// to the shape.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray = null, LineJoin lineJoin = LineJoin.Miter)
        {
            if (!stroke.IsVisible() || thickness <= 0 || points.Count < 2)
                return;
            AddShape(new Polyline { Points = ToPoints(points) }, OxyColors.Undefined, stroke, thickness, dashArray);
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray = null, LineJoin lineJoin = LineJoin.Miter)
        {
            AddShape(new Polygon { Points = ToPoints(points) }, fill, stroke, thickness, dashArray);
        }

        public override void DrawEllipse(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode)
        {
            var geometry = new EllipseGeometry(new Rect(rect.Left, rect.Top, rect.Width, rect.Height));
            AddShape(new Path { Data = geometry }, fill, stroke, thickness, null);
        }

        /// <summary>
        /// The maxSize argument is ignored here, so text that is too long is never cut to that
        /// size, unlike OxyPlot.Wpf, which clips the text block to it.
        /// </summary>
        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily = null, double fontSize = 10, double fontWeight = 400, double rotation = 0, HorizontalAlignment horizontalAlignment = HorizontalAlignment.Left, VerticalAlignment verticalAlignment = VerticalAlignment.Top, OxySize? maxSize = null)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
                return;
            var block = CreateTextBlock(text, fontFamily, fontSize, fontWeight);
            block.Foreground = ToBrush(fill);
            var size = Measure(block);
            double dx = horizontalAlignment == HorizontalAlignment.Center ? -size.Width / 2 : horizontalAlignment == HorizontalAlignment.Right ? -size.Width : 0;
            double dy = verticalAlignment == VerticalAlignment.Middle ? -size.Height / 2 : verticalAlignment == VerticalAlignment.Bottom ? -size.Height : 0;
            var transform = new TransformGroup();
            transform.Children.Add(new TranslateTransform(dx, dy));
            transform.Children.Add(new RotateTransform(rotation));
            transform.Children.Add(new TranslateTransform(p.X, p.Y));
            block.RenderTransform = transform;
            _canvas.Children.Add(block);
        }

        public override OxySize MeasureText(string text, string fontFamily = null, double fontSize = 10, double fontWeight = 500)
        {
            if (string.IsNullOrEmpty(text))
                return OxySize.Empty;
            var size = Measure(CreateTextBlock(text, fontFamily, fontSize, fontWeight));
            return new OxySize(size.Width, size.Height);
        }

        protected override void SetClip(OxyRect clippingRectangle) => _clip = clippingRectangle;

        protected override void ResetClip() => _clip = null;

        private void AddShape(Shape shape, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray)
        {
            if (fill.IsVisible())
                shape.Fill = ToBrush(fill);
            if (stroke.IsVisible() && thickness > 0)
            {
                shape.Stroke = ToBrush(stroke);
                shape.StrokeThickness = thickness;
                if (dashArray != null)
                    shape.StrokeDashArray = new DoubleCollection(dashArray.Select(d => d / thickness));
            }
            if (_clip.HasValue)
                shape.Clip = new RectangleGeometry(new Rect(_clip.Value.Left, _clip.Value.Top, _clip.Value.Width, _clip.Value.Height));
            _canvas.Children.Add(shape);
        }

        private static PointCollection ToPoints(IList<ScreenPoint> points) => new PointCollection(points.Select(p => new Point(p.X, p.Y)));

        private static Brush ToBrush(OxyColor color)
        {
            var brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            brush.Freeze();
            return brush;
        }

        private static TextBlock CreateTextBlock(string text, string fontFamily, double fontSize, double fontWeight)
        {
            var block = new TextBlock { Text = text, FontSize = fontSize > 0 ? fontSize : 12 };
            if (!string.IsNullOrEmpty(fontFamily))
                block.FontFamily = new FontFamily(fontFamily);
            if (fontWeight >= 1 && fontWeight <= 999)
                block.FontWeight = FontWeight.FromOpenTypeWeight((int)fontWeight);
            return block;
        }

        private static Size Measure(TextBlock block)
        {
            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return block.DesiredSize;
        }
    }
}
