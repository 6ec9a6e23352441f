/*
 * Builds day cells for the current month: MonthCalendar puts leading null padding and one
 * DayControl per date into Days, then binds that list to MonthControl. DayControl shows the day
 * number and marks weekends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Controls
{
    #region DayControl

    public partial class DayControl : UserControl
    {
        public DayControl(DateTime date)
        {
            InitializeComponent();
            DayNumberLabel.Content = date.Day;

            // Both weekend days turn light green; only Sunday also gets a bold number.
            if (date.DayOfWeek == DayOfWeek.Sunday)
            {
                DayCell.Background = System.Windows.Media.Brushes.LightGreen;
                DayNumberLabel.FontWeight = System.Windows.FontWeights.Bold;
            }
            else if (date.DayOfWeek == DayOfWeek.Saturday)
            {
                DayCell.Background = System.Windows.Media.Brushes.LightGreen;
            }

        }
    }
    #endregion

    #region MonthCalendar

    public partial class MonthCalendar : UserControl
    {
        public List<DayControl> Days
        {
            get { return days; }
            set { days = value; }
        }
        List<DayControl> days = new List<DayControl>();

        public MonthCalendar()
        {
            InitializeComponent();
            DateTime now = DateTime.Now;
            // Despite its name, this starts at the 1st of the month and advances one day per cell.
            DateTime endOfMonth = new DateTime(now.Year, now.Month, 1);
            int numOfDays = DateTime.DaysInMonth(now.Year, now.Month);

            // Pads the grid for a Monday-first week. A Wednesday (3) start adds two nulls, a
            // Monday (1) start adds none, and Sunday (0) never matches, so it adds six.
            for (int i = 1; i <= 6; i++)
            {
                if (i == (int)endOfMonth.DayOfWeek) break;
                Days.Add(null);
            }
            for (int i = 1; i <= numOfDays; i++)
            {
                DayControl dc = new DayControl(endOfMonth);
                Days.Add(dc);
                endOfMonth = endOfMonth.AddDays(1);
            }
            MonthControl.ItemsSource = Days;
        } //constructor
    }

    #endregion
} //namespace
