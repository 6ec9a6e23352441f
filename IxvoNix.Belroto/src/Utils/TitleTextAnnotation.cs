/*
 * Draws Text X units right of the plot area's left edge and Y units up from its bottom. The text
 * sits on a white box with a light-gray one-unit border that reaches 3 units past the measured
 * text on each side.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace IxvoNix.Belroto.Utils
{
    public class TitleTextAnnotation : Annotation
    {
        public string Text { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        /// <inheritdoc/>
        public override void Render(IRenderContext rc)
        {
            base.Render(rc);

            double x = PlotModel.PlotArea.Left + X;
            double y = PlotModel.PlotArea.Bottom - Y;

            var size = rc.MeasureText(Text, Font, FontSize, FontWeight);
            rc.DrawRectangle(new OxyRect(x - 3, y - 3, size.Width + 6, size.Height + 6), OxyColors.White, OxyColors.LightGray, 1, EdgeRenderingMode.Automatic);
            rc.DrawMultilineText(new ScreenPoint(x, y), Text, TextColor, Font, FontSize, FontWeight, 12);            
        }

    }
}
