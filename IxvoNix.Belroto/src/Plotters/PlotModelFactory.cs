using IxvoNix.Belroto.Utils;
using IxvoNix.Core.DataIO.Recordings;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Linq;

namespace IxvoNix.Belroto.Plotters
{
    /// <summary>
    /// Makes the plot of one data set: a line series of its values over time (analog sets in their
    /// unit, binary sets as 0 or 1), a time axis keyed "TimeAxis" and a value axis keyed "ValueAxis".
    /// The plot area keeps the window's cursor margins (38 left, 14 right) so that all plots line up.
    /// </summary>
    public static class PlotModelFactory
    {
        public static PlotModel Get(Recording recording, DataSet set, EventHandler<AxisChangedEventArgs> timeAxisChanged)
        {
            var analog = set as AnalogDataSet;
            var model = new PlotModel { PlotMargins = new OxyThickness(38, double.NaN, 14, double.NaN) };

            var timeAxis = new DateTimeAxis { Key = "TimeAxis", Position = AxisPosition.Bottom };
            timeAxis.AxisChanged += timeAxisChanged;
            model.Axes.Add(timeAxis);
            model.Axes.Add(analog != null
                ? new LinearAxis { Key = "ValueAxis", Position = AxisPosition.Left, Unit = analog.Unit }
                : new LinearAxis { Key = "ValueAxis", Position = AxisPosition.Left, Minimum = -0.2, Maximum = 1.2, MajorStep = 1 });

            // Samples follow one another at the first sample rate from the recording's start.
            double sampleRate = recording?.SampleRates?.FirstOrDefault()?.SampleRate ?? 0;
            double start = DateTimeAxis.ToDouble(recording?.StartTime ?? DateTime.MinValue);
            double step = sampleRate > 0 ? 1.0 / sampleRate / 86400.0 : 0;
            var series = new LineSeries { Color = set.DataSetColor.PlotColor, Title = set.Name };
            var values = set.RawValues ?? new short[0];
            for (int i = 0; i < values.Length; i++)
            {
                double value = analog != null ? values[i] * analog.Multiplier + analog.Offset : (values[i] > 0 ? 1 : 0);
                series.Points.Add(new DataPoint(start + i * step, value));
            }
            model.Series.Add(series);
            model.Annotations.Add(new TitleTextAnnotation { Text = set.Name, X = 4, Y = 18, TextColor = OxyColors.Black, FontSize = 11 });
            // Updated at once, so its axes know their series and ranges before a view first draws it.
            ((IPlotModel)model).Update(true);
            return model;
        }
    }
}
