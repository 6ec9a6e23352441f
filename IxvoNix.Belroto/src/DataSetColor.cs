using IxvoNix.Core.DataIO.Recordings;
using OxyPlot;
using System.Runtime.CompilerServices;

namespace IxvoNix.Belroto
{
    /// <summary>
    /// The colour a data set is plotted in. Automatic lets the plot choose.
    /// </summary>
    public class DataSetColor
    {
        public OxyColor PlotColor { get; set; } = OxyColors.Automatic;
    }

    /// <summary>
    /// Gives Core's data sets their plot colour (DataSet.DataSetColor): Core holds no OxyPlot types,
    /// so each set's colour is kept here for as long as the set lives.
    /// </summary>
    public static class DataSetColorExtension
    {
        private static readonly ConditionalWeakTable<DataSet, DataSetColor> colors = new ConditionalWeakTable<DataSet, DataSetColor>();

        extension(DataSet set)
        {
            public DataSetColor DataSetColor => colors.GetValue(set, _ => new DataSetColor());
        }
    }
}
