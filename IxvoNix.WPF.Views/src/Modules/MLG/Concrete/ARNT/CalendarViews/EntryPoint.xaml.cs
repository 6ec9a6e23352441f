/*
 * Shows one calendar entry as a point: the constructor turns the entry's target voltage (stored in
 * tenths of kV) and time of day into Value and Time and shows them as text. ChangeValue and
 * ChangeTime write edits back to the entry. CompareTime reports whether another point shares its
 * five-minute slot.
 */
using Common.Library;
using System;
using System.Windows.Controls;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using System.Windows;
using static System.Math;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.ARNT.CalendarViews
{
    /// <summary>
    /// Interaction logic for EntryPoint.xaml
    /// </summary>
    public partial class EntryPoint : UserControl
    {
        public static readonly int HEIGHT = 50;

        public double Value { get; set; }
        public double Time { get; set; }
        public double XPos { get; set; }
        public double YPos { get; set; }

        public CalendarEntry RepresentedEntry { get; set; }



        public EntryPoint(CalendarEntry representedEntry)
        {
            InitializeComponent();
            this.RepresentedEntry = representedEntry ?? throw new NullReferenceException($"Input entry was null");

            this.Value = (double)representedEntry.TargetVoltage / 10D;
            // Minutes since midnight, clamped to 0..1435, the start of the day's last five-minute
            // slot; 23:50 gives 1430.
            this.Time = MathUtils.LimitToRange(representedEntry.Time.Hour * 60 + representedEntry.Time.Minute, 0, 1435);

            this.ValueString.Text = $"{Value:0.0} kV";
            this.TimeString.Text = representedEntry.Time.ToString("HH:mm");
        }


        public void ChangeValue(double value)
        {
            // Stored in tenths, so 12.3 becomes 123.
            this.RepresentedEntry.TargetVoltage = Convert.ToInt32(value * 10);
            this.ValueString.Text = $"{value:0.0} kV";
        }

        public void ChangeTime(double time)
        {
            // Rounds to five minutes (Math.Round rounds halves to even) and adds the day offset;
            // time 62 on Day 2 gives 60 + 1440 = 1500.
            var ConvertedTime = Convert.ToInt32(5 * Round(time / 5, 0) + 1440 * ((int)this.RepresentedEntry.Day - 1));
            ConvertedTime = MathUtils.LimitToRange(ConvertedTime, 0, 7 * 1440 - 5);

            // 1500 minutes becomes 300 spans.
            this.RepresentedEntry.TotalFiveMinutesSpans = Convert.ToUInt16(ConvertedTime / 5);

            this.TimeString.Text = this.RepresentedEntry.Time.ToString("HH:mm");
        }

        public bool CompareTime(EntryPoint point)
        {
            if (point == null) return false;
            // The same instance never counts as a clash with itself.
            if (this.Equals(point)) return false;

            return (this.RepresentedEntry.TotalFiveMinutesSpans == point.RepresentedEntry.TotalFiveMinutesSpans);
        }


        public void Select()
        {
            this.ValueString.FontWeight = FontWeights.Bold;
            this.TimeString.FontWeight = FontWeights.Bold;
        }

        public void Deselect()
        {
            this.ValueString.FontWeight = FontWeights.Normal;
            this.TimeString.FontWeight = FontWeights.Normal;
        }
    }
}
