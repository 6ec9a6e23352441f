/*
 * Reads chart data from a PlotModel's first series. GetNearestPoint maps a screen x to a data x
 * through that series' X axis and binary-searches for the nearest point, so points must be in
 * ascending X. It returns that point's screen position and data values, or all zeros for an empty
 * series. GetXStartValue gives the first point's X. GetXInterval gives the screen distance between
 * the first two points on the axis keyed "TimeAxis", or 0 with fewer than two.
 */
using OxyPlot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Belroto.Utils
{
    public static class PlotModelExtension
    {
        public static (double XPos, double YPos, double XValue, double YValue) GetNearestPoint(this PlotModel model, double XPos)
        {
            if (model.Series == null || model.Series[0] == null)
                throw new ArgumentException("Did not find valid series");

            // A first series that is not a LineSeries makes this cast throw InvalidCastException.
            var series = (OxyPlot.Series.LineSeries)model.Series[0];
            
            double XValue = series.XAxis.InverseTransform(XPos);

            List<DataPoint> points = series.Points;

            if(points.Count <= 0)
                return (0, 0, 0, 0);

            int index = ArrayUtils.FindNearest(XValue, points.Select(x => x.X).ToArray());
            var point = points[index];

            var posPoint = series.Transform(point.X, point.Y);

            return (posPoint.X, posPoint.Y, point.X, point.Y);
        }

        public static double GetXStartValue(this PlotModel model)
        {
            if (model.Series == null || model.Series[0] == null)
                throw new ArgumentException("Did not find valid series");

            return model.Series.OfType<OxyPlot.Series.LineSeries>().FirstOrDefault().Points.FirstOrDefault().X;
        }

        public static double GetXInterval(this PlotModel model)
        {
            if (model.Series == null || model.Series[0] == null)
                throw new ArgumentException("Did not find valid series");

            var series = model.Series.OfType<OxyPlot.Series.LineSeries>().FirstOrDefault();
            if(series.Points.Count > 1)
            {
                var axis = model.GetAxis("TimeAxis");
                return axis.Transform(series.Points[1].X) - axis.Transform(series.Points[0].X);
            }

            return 0;
        }
    }
}
