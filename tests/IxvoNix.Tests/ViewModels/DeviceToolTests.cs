using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Tests.Device;
using IxvoNix.ViewModels.AccessControls;
using IxvoNix.ViewModels.Concrete;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.ViewModels.Concrete.Service;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Filters;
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
            // A description holding the separator stays one field of its row.
            events.Events[0].Description = "a;b";
            await events.SaveEventsToFile(path);
            Assert.Equal(3, File.ReadLines(path).Count(line => line.Length > 0) - 1);
            Assert.Contains(";\"a;b\";", File.ReadAllText(path));

            // The image's events carry Inf 0x42, 0x0C and 0x0D.
            ((TALMERENEventsFilter)events.Filter).Inf = "12";
            events.FilterEventsCommand.Execute(null);
            Assert.Equal(12, Assert.IsType<TALMERENEventReport>(Assert.Single(events.Events)).Inf);

            events.ResetEventsCountersCommand.Execute(null);
            await events.ReadServiceCountersCommand.ExecuteAsync();
            Assert.Equal(0, await DeviceImages.RegisterAsync(DeviceImages.ViewModelsArntModbusPort, 0x0E37));
        }

        [Fact]
        public async Task RecordingIsListedDownloadedAndWrittenAsComtrade()
        {
            var (_, device) = await Editor.OpenAsync(DeviceImages.Zsz());
            var recorder = Assert.IsType<TALMERENRecorderController>(Assert.IsType<ZSZViewModel>(device).RecorderController);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".CFG");

            await recorder.DownloadRecordingsInfoCommand.ExecuteAsync();
            Assert.Equal(2, recorder.RecorderFiles.Count);
            await recorder.DownloadSelectedRecorderFile(recorder.RecorderFiles[0], path);
            Assert.Equal("16,16A,00D", File.ReadLines(path).ElementAt(1));
            Assert.Equal(32768, File.ReadLines(Path.ChangeExtension(path, ".DAT")).Count());

            var panel = new StandardAccessControlPanelViewModel(device) { LevelPassword = "1111".ToSecureString() };
            panel.SelectedLevel = panel.AvailableLevels[0];
            panel.ChangeAccessLevelCommand.Execute(null);
            int starts = await DeviceImages.RegisterAsync(DeviceImages.ZszModbusPort, 0x0E0B + 4);
            await recorder.StartRecorderManuallyCommand.ExecuteAsync();
            Assert.Equal(starts + 1, await DeviceImages.RegisterAsync(DeviceImages.ZszModbusPort, 0x0E0B + 4));
        }

        [Fact]
        public async Task ServiceToolsReachTheDevice()
        {
            var (editor, device) = await Editor.OpenArntAsync();
            var service = editor.ServiceViewModel;
            var panel = new StandardAccessControlPanelViewModel(device) { LevelPassword = "1111".ToSecureString() };
            panel.SelectedLevel = panel.AvailableLevels[0];
            panel.ChangeAccessLevelCommand.Execute(null);
            editor.ConfigurationExplorerViewModel.CurrentlySelected = device;
            const int page47 = 0x1000 + 11 * 47;

            async Task<MemoryReadViewModel> ReadMemory()
            {
                service.ShowReadMemoryViewCommand.Execute(null);
                var memory = Assert.IsType<MemoryReadViewModel>(editor.NavigationViewModel.SelectedViewModel);
                var shown = memory.ConfigurationPages;
                await memory.RequestFetchEverythingCommand.ExecuteAsync();
                Assert.True(await Editor.WaitFor(() => memory.ConfigurationPages != shown));
                return memory;
            }

            // Memory write: the device's pages read, page 47 set to start with 56 78 and written.
            var memory = await ReadMemory();
            memory.ConfigurationPages[47].Data = new byte[] { 0x56, 0x78 }.Concat(new byte[20]).ToArray();
            await memory.RequestWriteEverythingCommand.ExecuteAsync();
            int value = 0;
            for (int i = 0; i < 100 && value != 0x5678; i++)
            {
                await Task.Delay(100);
                value = await DeviceImages.RegisterAsync(DeviceImages.ViewModelsArntModbusPort, page47);
            }
            Assert.Equal(0x5678, value);
            // Memory read: a new page shows what the device now holds and the explorer does not.
            Assert.Equal(0x56, (await ReadMemory()).ConfigurationPages[47].Data[0]);

            // A script, on the device tests' ARN-T, orders 12 34 into page 47 and reads the answer.
            service.OpenScriptsPanelCommand.Execute(null);
            var scripts = Assert.IsType<ScriptsViewModel>(editor.NavigationViewModel.SelectedViewModel);
            scripts.ScriptContentToParse = $"OPEN: {DeviceStandIn.Address}, {DeviceImages.ArntTalmerenPort}\r\n" +
                $"OUT: 68-1A-1A-68-1F-01-00-84-2F-00-12-34{string.Concat(Enumerable.Repeat("-00", 18))}-19-16 IN: 68{string.Concat(Enumerable.Repeat("-??", 33))}\r\n";
            await scripts.StartScriptExecutionCommand.ExecuteAsync();
            Assert.EndsWith("-16 OK" + Environment.NewLine, scripts.ScriptExectutionResult);
            Assert.Equal(0x1234, await DeviceImages.RegisterAsync(DeviceImages.ArntModbusPort, page47));

            // Console, on the explorer's links as the window opens it, with the polling stopped:
            // a who-is frame out, the device's serial 12 34 56 back.
            editor.BufferManagerVm.DeviceChanged(null, null);
            var console = new ConsoleWindowViewModel(editor.ConfigurationExplorerViewModel.CurrentConfigurations.Select(x => x.ConfObj.Connection).Distinct()) { Data = "68-06-06-68-1F-01-00-09-00-00-29-16" };
            await console.SendCommnd.ExecuteAsync();
            Assert.Contains("MANUAL RES: 68-1C-1C-68-1F-01-00-09-00-00-00-1F-00-00-12-34-56-", console.ConsoleText);
            // A filter typed half-way, not yet a pattern, lets the frames through.
            console.ClearCommand.Execute(null);
            console.FilterPattern = "MANUAL RES: 68-1C-[";
            await console.SendCommnd.ExecuteAsync();
            Assert.Contains("MANUAL RES: 68-1C-1C-68-1F-01-00-09-00-00-00-1F-00-00-12-34-56-", console.ConsoleText);
            console.ClosingCommand.Execute(null);
        }

        [Fact]
        public async Task MemoryRowIsRevertedBeforeAnyRead()
        {
            var (editor, device) = await Editor.OpenArntAsync();
            editor.ConfigurationExplorerViewModel.CurrentlySelected = device;
            editor.ServiceViewModel.ShowReadMemoryViewCommand.Execute(null);
            var memory = Assert.IsType<MemoryReadViewModel>(editor.NavigationViewModel.SelectedViewModel);

            // The pages as the view opens: an edited row gets its bytes back.
            byte[] held = memory.ConfigurationPages[47].Data.ToArray();
            memory.ConfigurationPages[47].Data = new byte[22];
            memory.SelectedConfig = memory.ConfigurationPages[47];
            memory.RowRevertCommand.Execute(null);
            Assert.Equal(held, memory.ConfigurationPages[47].Data);
        }

        [Fact]
        public async Task FullViewAndDeviceTestRunOnTheSelectedModule()
        {
            var (editor, device) = await Editor.OpenAsync(DeviceImages.Ats3());
            Assert.True(AccessControl.Instance.LogIn(device.ConfObj, "1111".ToSecureString()));
            editor.ConfigurationExplorerViewModel.CurrentlySelected = device;

            // Serwis -> "Pełny widok" after the memory page: the selected module's page again.
            editor.ServiceViewModel.ShowReadMemoryViewCommand.Execute(null);
            editor.ServiceViewModel.ShowFullViewCommand.Execute(null);
            Assert.Same(device, Assert.IsType<SingleModuleConfigurationViewModel>(editor.NavigationViewModel.SelectedViewModel).Module);

            // Serwis -> "Test urządzenia" on an ATS-3: minimum, maximum and the starting configuration
            // written (each committed to flash: byte 2 of the service page), read back and compared.
            int commits = await DeviceImages.RegisterAsync(DeviceImages.Ats3ModbusPort, 0x0E0C);
            var statuses = new List<string>();
            Reporter.StatusEventHandler seen = (sender, status, text) => statuses.Add(text);
            Reporter.Instance.NewStatus += seen;

            await editor.ServiceViewModel.CarryOutDeviceTestCommand.ExecuteAsync();
            Reporter.Instance.NewStatus -= seen;
            AccessControl.Instance.LogOut();

            Assert.Contains("Test successfull", statuses);
            Assert.Equal(commits + 3, await DeviceImages.RegisterAsync(DeviceImages.Ats3ModbusPort, 0x0E0C));
        }

        [Fact]
        public async Task DirectlyConnectedModuleOpensUnderItsDevice()
        {
            // Serwis -> "Połączenie z modułem" on the lone MWE (mwe.json): the link scanned, the MWE found at
            // interface address 1 chosen while the scan runs.
            var editor = Editor.Create();
            editor.ServiceViewModel.OpenConnectWithModuleViewCommand.Execute(null);
            var provider = Assert.IsType<ModuleConnectionViewModel>(editor.NavigationViewModel.SelectedViewModel).ConnectionProvider;
            provider.SelectedMedium = MEDIUM_TYPE.ETHERNET;
            provider.SelectedProtocol = PROTOCOL_TYPE.TALMEREN;
            provider.TimeoutValue = 200;
            provider.EthernetConnectionSettings.Address = DeviceStandIn.Address;
            provider.EthernetConnectionSettings.Port = DeviceImages.MweTalmerenPort;
            var search = provider.SearchPortCommand.ExecuteAsync();
            Assert.True(await Editor.WaitFor(() => provider.SelectedDevice != null));
            await provider.ConnectToDeviceCommand.ExecuteAsync();
            await search;

            // The device standing in front holds the MWE at its address, is selected and its page, with the
            // MWE in the first slot of its cassette, is open.
            var device = Assert.IsType<ATS9ViewModel>(Assert.Single(editor.ConfigurationExplorerViewModel.CurrentConfigurations));
            var module = Assert.IsType<MWEViewModel>(Assert.Single(device.Children));
            Assert.Equal((1, 1), (module.ConfObj.Address, module.ConfObj.Connection.FieldID));
            Assert.Same(device, editor.ConfigurationExplorerViewModel.CurrentlySelected);
            Assert.Same(device, Assert.IsType<SingleModuleConfigurationViewModel>(editor.NavigationViewModel.SelectedViewModel).Module);
            Assert.Same(module, device.CaseViewModel.Cassettes[0].Modules[0]);
        }
    }
}
