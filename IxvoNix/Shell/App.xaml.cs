using System.Windows;

namespace IxvoNix
{
    /// <summary>
    /// The program's start: the main window.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            new MainWindow().Show();
        }
    }
}
