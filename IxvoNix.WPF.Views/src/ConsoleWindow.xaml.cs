using System;
using System.Windows;
using IxvoNix.ViewModels.Concrete.Service;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// The service console (Serwis - Konsola): the frames on the chosen device connections and a
    /// line to send raw bytes, shown for a ConsoleWindowViewModel.
    /// </summary>
    public partial class ConsoleWindow : Window
    {
        public ConsoleWindow()
        {
            InitializeComponent();
            Closed += ConsoleWindow_Closed;
        }

        /// <summary>
        /// The view model stops listening to the communication log when the window goes.
        /// </summary>
        private void ConsoleWindow_Closed(object sender, EventArgs e)
        {
            (DataContext as ConsoleWindowViewModel)?.ClosingCommand.Execute(null);
        }
    }
}
