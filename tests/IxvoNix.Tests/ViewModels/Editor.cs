using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;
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
        private static readonly System.Collections.Generic.List<EditorViewModel> _opened = new System.Collections.Generic.List<EditorViewModel>();

        /// <summary>
        /// Stops the buffer polling of every editor opened so far, so no test's device traffic
        /// runs into the next test.
        /// </summary>
        public static void StopAll()
        {
            _opened.ForEach(editor => editor.BufferManagerVm.DeviceChanged(null, null));
            _opened.Clear();
        }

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
            var opened = await OpenAsync(DeviceImages.ViewModelsArnt());
            // The fetch takes the device first and its modules after it, as ConfigurationIOViewModel
            // does; the ARN-T's modules all answer, so its fetch ends with each of them in sync.
            Assert.True(await WaitFor(() => opened.device.ConfObj.Children.All(module => module.State == DEVICE_STATE.IN_SYNC)));
            return opened;
        }

        public static EditorViewModel Create()
        {
            var editor = new EditorViewModel();
            _opened.Add(editor);
            ViewModelDatabase.Load();
            Settings.Properties.AutoFetchEnabled = true;
            return editor;
        }

        public static async Task<(EditorViewModel editor, ModuleBaseViewModel device)> OpenAsync(DeviceConnection connection, int milliseconds = 20000)
        {
            var editor = Create();
            editor.HandleConfigurationOpenRequest(connection);

            var explorer = editor.ConfigurationExplorerViewModel;
            Assert.True(await WaitFor(() => explorer.CurrentConfigurations.Count == 1));
            var device = explorer.CurrentConfigurations.First();
            Assert.True(await WaitFor(() => device.ConfObj.State == DEVICE_STATE.IN_SYNC, milliseconds), device.ConfObj.State.ToString());
            return (editor, device);
        }
    }
}
