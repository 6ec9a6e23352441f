using System.Reflection;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.WPF.Views
{
    /// <summary>
    /// What the About window shows: the program's name and the version of the running program
    /// (the entry assembly, as the configuration files record it).
    /// </summary>
    public class AboutAppViewModel : ViewModelBase
    {
        public string ApplicationName { get; } = "IxvoNix";

        public string Version { get; }

        public AboutAppViewModel()
        {
            // The entry assembly is null in hosts that start no program of their own.
            Version = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
        }
    }
}
