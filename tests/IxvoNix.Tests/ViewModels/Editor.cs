using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Tests.Device;
using IxvoNix.ViewModels;
using IxvoNix.ViewModels.Base;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    /// <summary>
    /// The main window's view model as MainWindow makes it, with the ARN-T stand-in opened in its
    /// explorer as the connection control opens a found device.
    /// </summary>
    internal static class Editor
    {
        public static async Task<bool> WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds)
            {
                await Task.Delay(50);
            }
            return condition();
        }

        public static async Task<(EditorViewModel editor, ModuleBaseViewModel device)> OpenArntAsync()
        {
            var editor = new EditorViewModel();
            ViewModelDatabase.Load();
            Settings.Properties.AutoFetchEnabled = true;

            editor.HandleConfigurationOpenRequest(DeviceImages.Arnt());

            var explorer = editor.ConfigurationExplorerViewModel;
            Assert.True(await WaitFor(() => explorer.CurrentConfigurations.Count == 1));
            var device = explorer.CurrentConfigurations.First();
            Assert.True(await WaitFor(() => device.ConfObj.State == DEVICE_STATE.IN_SYNC), device.ConfObj.State.ToString());
            return (editor, device);
        }
    }
}
