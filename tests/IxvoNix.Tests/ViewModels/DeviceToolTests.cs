using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.Core.DataIO.Scripts;
using IxvoNix.Tests.Device;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Service;
using IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Recorders.Controllers;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    /// <summary>
    /// Buffers, events, recorders and the service window's tools, through the view models the
    /// explorer gives for the ARN-T stand-in.
    /// </summary>
    public class DeviceToolTests : IDisposable
    {
        public void Dispose() => Editor.StopAll();

        [Fact]
        public async Task BufferManagerShowsTheDevicesLiveValues()
        {
            var (_, device) = await Editor.OpenArntAsync();
            var arnt = Assert.IsType<ARNTViewModel>(device);

            var manager = new BufferManagerViewModel();
            manager.DeviceChanged(null, arnt);

            Assert.True(await Editor.WaitFor(() => arnt.HookNumber == 7 && arnt.VoltageSn1 == 230));
            manager.DeviceChanged(null, null);
        }

        [Fact]
        public async Task EventsAreFetchedSavedAndTheirCountersReset()
        {
            var (_, device) = await Editor.OpenArntAsync();
            var events = Assert.IsType<TALMERENEventsController>(((ARNTViewModel)device).EventsController);
            string path = Path.GetTempFileName();

            events.FetchAllEventsCommand.Execute(null);
            Assert.True(await Editor.WaitFor(() => events.Events.Count == 3));
            await events.SaveEventsToFile(path);
            Assert.Equal(3, File.ReadLines(path).Count(line => line.Length > 0) - 1);

            events.ResetEventsCountersCommand.Execute(null);
            await events.ReadServiceCountersCommand.ExecuteAsync();
            Assert.Equal(0, await DeviceImages.RegisterAsync(DeviceImages.ViewModelsArntModbusPort, 0x0E37));
        }

        [Fact]
        public async Task RecordingIsListedDownloadedAndWrittenAsComtrade()
        {
            var (_, device) = await Editor.OpenArntAsync();
            var nad = device.Children.First(c => c.ConfObj is NAD_Model);
            var recorder = new TALMERENRecorderController(nad);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".CFG");

            await recorder.DownloadRecordingsInfoCommand.ExecuteAsync();
            Assert.Equal(2, recorder.RecorderFiles.Count);
            await recorder.DownloadSelectedRecorderFile(recorder.RecorderFiles[0], path);

            var cfg = File.ReadAllLines(path);
            Assert.Equal("08,08A,00D", cfg[1]);
            Assert.Equal(32768, File.ReadLines(Path.ChangeExtension(path, ".DAT")).Count());
        }

        [Fact]
        public async Task ServiceToolsReachTheDevice()
        {
            var (editor, device) = await Editor.OpenArntAsync();

            // Memory read: every configuration page of the device.
            ViewModelBase page = null;
            editor.ServiceViewModel.ChangeViewModelRequest += (sender, e) => page = e;
            editor.ConfigurationExplorerViewModel.CurrentlySelected = device;
            editor.ServiceViewModel.ShowReadMemoryViewCommand.Execute(null);
            var memory = Assert.IsType<MemoryReadViewModel>(page);
            await memory.RequestFetchEverythingCommand.ExecuteAsync();
            Assert.True(await Editor.WaitFor(() => memory.ConfigurationPages.Count == 256));

            // Console: a who-is frame out, the device's answer back.
            var console = new ConsoleWindowViewModel(new[] { device.ConfObj.Connection }) { Data = "68-06-06-68-1F-01-00-09-00-00-29-16" };
            await console.SendCommnd.ExecuteAsync();
            Assert.Contains("MANUAL RES", console.ConsoleText);
            console.ClosingCommand.Execute(null);

            // A script sending the same frame over a medium of its own, to a peer that records it.
            var peer = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            peer.Start();
            var received = Task.Run(async () =>
            {
                using var client = await peer.AcceptTcpClientAsync();
                var buffer = new byte[12];
                int count = 0;
                while (count < buffer.Length)
                {
                    count += await client.GetStream().ReadAsync(buffer, count, buffer.Length - count);
                }
                return BitConverter.ToString(buffer);
            });
            var scripts = new ScriptsViewModel { ScriptContentToParse = $"OPEN: 127.0.0.1, {((System.Net.IPEndPoint)peer.LocalEndpoint).Port}\r\nOUT: 68-06-06-68-1F-01-00-09-00-00-29-16\r\nDELAY 10\r\n" };
            await scripts.StartScriptExecutionCommand.ExecuteAsync();
            Assert.Equal(SCRIPT_EXECUTION_STATE.STOPPED, scripts.ScriptState);
            Assert.Equal("68-06-06-68-1F-01-00-09-00-00-29-16", await received);
            peer.Stop();

            // The input module's test strategy.
            var mwe = device.Children.First(c => c.ConfObj is MWE_Model);
            Assert.True(await new MWETestStrategy().RunTestAsync(mwe));
        }
    }
}
