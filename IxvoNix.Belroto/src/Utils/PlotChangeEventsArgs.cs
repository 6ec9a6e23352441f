/*
 * Event data giving a change kind, the PlotModel it concerns and an optional plot type, null when
 * not given.
 */
using OxyPlot;
using System;

namespace IxvoNix.Belroto.Utils
{
    public class PlotChangeEventsArgs : EventArgs
    {
        public CHANGE_TYPE Change { get; set; }

        public PLOT_TYPE? Type { get; set; }

        public PlotModel Target { get; set; }

        public PlotChangeEventsArgs(CHANGE_TYPE change, PlotModel target, PLOT_TYPE? type = null)
        {
            Change = change;
            Type = type;
            Target = target;
        }
    }
}
