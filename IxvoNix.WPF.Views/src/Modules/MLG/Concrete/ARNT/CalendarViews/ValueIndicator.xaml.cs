/*
 * Shows a time and a voltage as text, each given already formatted; the constructor adds only the
 * Polish labels and the kV unit.
 */
using System.Windows.Controls;

namespace IxvoNix.WPF.Views.Modules.MLG.Concrete.ARNT.CalendarViews
{
    /// <summary>
    /// Interaction logic for ValueIndicator.xaml
    /// </summary>
    public partial class ValueIndicator : UserControl
    {


        public ValueIndicator(string TimeValue, string VoltageValue)
        {
            InitializeComponent();
            this.TimeString.Text = "Godzina: " + TimeValue;
            this.VoltageString.Text = "Napięcie: " + VoltageValue + " kV";
        }
    }
}
