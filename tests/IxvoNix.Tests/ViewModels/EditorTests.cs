using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.Tests.Device;
using IxvoNix.ViewModels.AccessControls;
using IxvoNix.ViewModels.Concrete;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Delegates;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    /// <summary>
    /// The main window's jobs through the view models EditorViewModel wires, against the ARN-T
    /// stand-in.
    /// </summary>
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// StopAll stops buffer polling on every editor the helper has created and then empties its
        /// shared list, so a running poll cannot send device traffic during a later test.
        /// </summary>
        public void Dispose() => Editor.StopAll();

        [Fact]
        public async Task ConnectedDeviceOpensInTheExplorerFetched()
        {
            // OpenArntAsync returns only once the device and each of its modules has reached
            // IN_SYNC, so the checks below see a fully fetched tree.
            var (editor, device) = await Editor.OpenArntAsync();

            Assert.NotNull(editor.ConfigurationIoVm);
            Assert.NotNull(editor.ConnectionControlViewModel);
            Assert.NotNull(editor.ServiceViewModel);
            Assert.NotNull(editor.ToolsMenuViewModel);
            Assert.IsType<ARNTViewModel>(device);
            Assert.Equal(4, device.Children.Count);
        }

        /// <summary>
        /// Create opens no device, so the explorer starts empty and the later wait for one
        /// configuration counts only the scanned device.
        /// </summary>
        [Fact]
        public async Task ScannedModbusDeviceConnectsWithItsType()
        {
            // The connection window, as the user fills it in, scanning the CZAZ-NT stand-in.
            var editor = Editor.Create();
            // With no device passed, the command switches navigation to the connection provider
            // page; the IsType cast below fails the test if some other page is shown.
            editor.ConnectionControlViewModel.ChangeConnectionCommand.Execute(null);
            var provider = Assert.IsType<ConnectionProviderViewModel>(editor.NavigationViewModel.SelectedViewModel);
            provider.SelectedMedium = MEDIUM_TYPE.ETHERNET;
            provider.SelectedProtocol = PROTOCOL_TYPE.MODBUS_TCP;
            provider.TimeoutValue = 200;
            provider.EthernetConnectionSettings.Address = DeviceStandIn.Address;
            provider.EthernetConnectionSettings.Port = DeviceImages.CzazntModbusPort;

            // The found device may only be set after the search task completes, so the test polls
            // for it for up to WaitFor's 20 s default.
            await provider.SearchPortCommand.ExecuteAsync();
            Assert.True(await Editor.WaitFor(() => provider.SelectedDevice != null));
            // The scan must identify the device type from its answer, and connecting then has to
            // build the CZAZ-NT model that the last assertion checks.
            Assert.Equal(DeviceImages.CZAZNT, provider.SelectedDevice.DeviceTypeID);
            await provider.ConnectToDeviceCommand.ExecuteAsync();

            var explorer = editor.ConfigurationExplorerViewModel;
            Assert.True(await Editor.WaitFor(() => explorer.CurrentConfigurations.Count == 1));
            Assert.IsType<CZAZNT_MLG>(explorer.CurrentConfigurations[0].ConfObj);
        }

        [Fact]
        public async Task DeviceOpenedAfterAnAbandonedConnectionChangeIsANewDevice()
        {
            var (editor, device) = await Editor.OpenArntAsync();
            // The connection change starts from the open device, and the provider page opens; the
            // user then abandons it.
            editor.ConnectionControlViewModel.ChangeConnectionCommand.Execute(device);
            Assert.IsType<ConnectionProviderViewModel>(editor.NavigationViewModel.SelectedViewModel);

            // The user leaves the connection window and opens a device from the recent list.
            editor.HandleConfigurationOpenRequest(DeviceImages.ViewModelsArnt());
            // A count of two shows that the reopened ARN-T is added as a second configuration
            // instead of replacing the first.
            Assert.True(await Editor.WaitFor(() => editor.ConfigurationExplorerViewModel.CurrentConfigurations.Count == 2));
        }

        [Fact]
        public async Task SelectedCzazntStaysInSync()
        {
            // This allows 30 s for the CZAZ-NT's first sync, not the default 20 s. The later
            // assertion passes only if ERROR never appears in the whole 3 s window, since WaitFor
            // returns false when time runs out.
            var (_, device) = await Editor.OpenAsync(DeviceImages.Czaznt(), 30000);
            // Seven buffer polls reading nothing would put the device in ERROR.
            Assert.False(await Editor.WaitFor(() => device.ConfObj.State == DEVICE_STATE.ERROR, 3000));
        }

        [Fact]
        public async Task SafetyFunctionIsRemovedFromItsSecondLevel()
        {
            var (_, device) = await Editor.OpenAsync(DeviceImages.Czaznt(), 30000);
            // The page's safety-module view model and the model's list of functions are the same
            // data seen from two sides, so a removal through the command should show in the list.
            var safety = ((CZAZNTViewModel)device).SafetyModulesConfiguration;
            var functions = ((CZAZNT_MLG)device.ConfObj).SafetyModules;
            // The image's first function, an IDE_51, has two levels: removing on the second takes the whole function.
            var first = functions[0];
            // The function after the first one is captured because the current item must move to
            // it once the first is gone.
            var next = functions[1];
            // Next on the first function gives its second level, the place the removal is started
            // from.
            safety.Current = first.Next;
            safety.RemoveSafetyModuleCommand.Execute(null);
            Assert.DoesNotContain(first, functions);
            Assert.Same(next, safety.Current);
        }

        [Fact]
        public async Task CalendarBankIsChosenAndTakesAndDropsAnEntry()
        {
            var (_, device) = await Editor.OpenArntAsync();
            var calendar = ((ARNTViewModel)device).Calendar;
            // The daily calendar's second bank has no subgroups: it is chosen from its header.
            var bank = calendar.ParentGroups[1];
            Assert.Empty(bank.Groups);

            // Choosing the bank from its header makes it the target of the new entry, which is why
            // the entry's Bank comes out as 1, matching index 1 of ParentGroups.
            calendar.SelectGroupCommand.Execute(bank);
            calendar.CurrentEntry.Time = new DateTime(2000, 1, 1, 9, 0, 0);
            calendar.CurrentEntry.TargetVoltage = 111;
            // Adding copies CurrentEntry (9:00, 111) into the chosen bank and into
            // RepresentedCalendar, and both lists are checked.
            calendar.AddNewEntryCommand.Execute(null);
            var entry = Assert.Single(bank.Entries);
            Assert.Equal((1, 111), (entry.Bank, entry.TargetVoltage));
            Assert.Contains(entry, calendar.RepresentedCalendar.Entries);
            Assert.True(AccessControl.Instance.LogIn(device.ConfObj, "1111".ToSecureString()));
            await calendar.WriteCalendarConfigurationCommand.ExecuteAsync();
            // AccessControl.Instance is shared, so logging out here keeps the rest of this test
            // and later tests at observer level.
            AccessControl.Instance.LogOut();

            // Deleting changes only the editor's copy; nothing is written after it.
            calendar.DeleteEntryCommand.Execute(entry);
            Assert.Empty(bank.Entries);
            Assert.DoesNotContain(entry, calendar.RepresentedCalendar.Entries);
            // The device's calendar memory still holds the written entry, and a read brings it back.
            await calendar.FetchCalendarConfigurationCommand.ExecuteAsync();
            // Bank 1 is read afresh after the fetch. A single entry at 9 o'clock with 111 shows
            // that the earlier write reached the device.
            entry = Assert.Single(calendar.ParentGroups[1].Entries);
            Assert.Equal((1, 111, 9), (entry.Bank, entry.TargetVoltage, entry.Time.Hour));
        }

        [Fact]
        public async Task LoggedInUserWritesAndFetchesAndTheLogoutEndsIt()
        {
            var (editor, device) = await Editor.OpenArntAsync();
            // The panel is built straight on the device, with the password already set as if the
            // user had typed it.
            var panel = new StandardAccessControlPanelViewModel(device) { LevelPassword = "1111".ToSecureString() };
            panel.SelectedLevel = panel.AvailableLevels[0];

            panel.ChangeAccessLevelCommand.Execute(null);
            // Running the command with the first available level must raise the device to
            // configuration level 1.
            Assert.Equal(ACCESS_LEVEL.CONFIGURATION_LEVEL_1, device.ConfObj.AccessLevel);
            await editor.ConfigurationIoVm.WriteAllConfigurationsCommand.ExecuteAsync(device);
            Assert.Equal(DEVICE_STATE.IN_SYNC, device.ConfObj.State);
            await editor.ConfigurationIoVm.FetchAllConfigurationsCommand.ExecuteAsync(device);
            Assert.Equal(DEVICE_STATE.IN_SYNC, device.ConfObj.State);

            // The handler cancels at the first status the Reporter raises, so the fetch below is
            // stopped partway. ThrowsAnyAsync also accepts derived exceptions such as
            // TaskCanceledException.
            Reporter.StatusEventHandler cancel = (sender, status, text) => editor.ConfigurationIoVm.CancelAllOperationsCommand.Execute(null);
            Reporter.Instance.NewStatus += cancel;
            await Assert.ThrowsAnyAsync<System.OperationCanceledException>(() => editor.ConfigurationIoVm.FetchAllConfigurationsCommand.ExecuteAsync(device));
            // Reporter.Instance is shared, so leaving the handler attached would cancel later
            // operations at their first status.
            Reporter.Instance.NewStatus -= cancel;
            // After the cancelled fetch the device must no longer count as in sync.
            Assert.NotEqual(DEVICE_STATE.IN_SYNC, device.ConfObj.State);

            panel.LogoutFromAllCommand.Execute(null);
            // Logging out of all levels puts the device back at OBSERVER.
            Assert.Equal(ACCESS_LEVEL.OBSERVER, device.ConfObj.AccessLevel);
        }

        [Fact]
        public async Task ChangedPasswordReachesTheDevice()
        {
            var (editor, device) = await Editor.OpenArntAsync();
            var panel = new StandardAccessControlPanelViewModel(device) { LevelPassword = "1111".ToSecureString() };
            panel.SelectedLevel = panel.AvailableLevels[0];
            panel.ChangeAccessLevelCommand.Execute(null);

            // Runs the password dialog's command, writes all configurations, and then fetches the
            // ARN-T over a new connection, so the returned password comes from the device and not
            // from the open model.
            async Task<string> Change(string from, string to)
            {
                new ChangePasswordViewModel(editor.ConfigurationExplorerViewModel) { SelectedConfig = device, OldPassword = from.ToSecureString(), NewPassword = to.ToSecureString(), CloseAction = () => { } }
                    .PasswordChangeCommand.Execute(null);
                await editor.ConfigurationIoVm.WriteAllConfigurationsCommand.ExecuteAsync(device);
                var fetched = await DeviceImages.FetchAsync<ARNT_MLG>(DeviceImages.ViewModelsArnt());
                return fetched.LevelOnePassword;
            }

            Assert.Equal("2222", await Change("1111", "2222"));
            Assert.Equal("1111", await Change("2222", "1111"));
        }

        [Fact]
        public async Task PasswordChangeWithNoNewPasswordKeepsTheOld()
        {
            var (editor, device) = await Editor.OpenArntAsync();
            // The test logs in through AccessControl directly, with no panel involved.
            Assert.True(AccessControl.Instance.LogIn(device.ConfObj, "1111".ToSecureString()));

            // The new password box left untouched: its password stays null.
            new ChangePasswordViewModel(editor.ConfigurationExplorerViewModel) { SelectedConfig = device, OldPassword = "1111".ToSecureString(), CloseAction = () => { } }
                .PasswordChangeCommand.Execute(null);
            AccessControl.Instance.LogOut();
            // A null new password must leave the model's level-one password unchanged.
            Assert.Equal("1111", ((MLGBase)device.ConfObj).LevelOnePassword);
        }

        [Fact]
        public async Task ConfigurationIsSavedOpenedAndTheExplorerAddsImportsAndRemoves()
        {
            var (editor, device) = await Editor.OpenArntAsync();
            var explorer = editor.ConfigurationExplorerViewModel;
            // The saved configuration, and the ".module" export made later, are written under a
            // random name in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            await editor.FileMenuViewModel.HandleRequestAsync(new FileOperationRequest(FILE_OPERATION.SAVE_AS, device, path));
            // LOAD_FROM_FILE takes no object and opens the saved file as a second configuration
            // next to the live device.
            await editor.FileMenuViewModel.HandleRequestAsync(new FileOperationRequest(FILE_OPERATION.LOAD_FROM_FILE, null, path));
            Assert.Equal(2, explorer.CurrentConfigurations.Count);
            // The loaded copy must list the same module types, in the same order, as the device it
            // was saved from.
            Assert.Equal(device.Children.Select(c => c.ConfObj.GetType()), explorer.CurrentConfigurations[1].Children.Select(c => c.ConfObj.GetType()));

            // Confirming with the CZAZ-NT's database entry appends a device with no modules as the
            // last configuration.
            new AddDeviceViewModel(explorer.OnDeviceCreatorTypeSelected).ConfirmCommand.Execute(ConfigurationObjectDatabase.GetDevice(typeof(CZAZNT_MLG)));
            var added = explorer.CurrentConfigurations.Last();
            // The new device is selected before the module creator runs; Assert.Single then shows
            // that the module went to it.
            explorer.CurrentlySelected = added;
            explorer.OnModuleCreatorTypeSelected(ConfigurationObjectDatabase.GetAvailableModules(added.ConfObj).OfType<CZAZNT_MWE_Model>().First());
            var module = Assert.Single(added.Children);

            // The explorer's Importuj (IMPORT, with the path its file dialog gives) brings back the
            // module's exported values and labels.
            var track = ((CZAZNT_MWE_Model)module.ConfObj).Tracks[0];
            (track.Header, track.VanishThreshold) = ("Pompa", 123);
            // The export is taken while the track holds known values; clearing them before the
            // import shows that the import restores them from the file.
            await editor.FileMenuViewModel.HandleRequestAsync(new FileOperationRequest(FILE_OPERATION.EXPORT, module, path + ".module"));
            (track.Header, track.VanishThreshold) = ("", 0);
            await editor.FileMenuViewModel.HandleRequestAsync(new FileOperationRequest(FILE_OPERATION.IMPORT, module, path + ".module"));
            Assert.Equal(("Pompa", (ushort)123), (track.Header, track.VanishThreshold));
            explorer.RemoveObjectCommand.Execute(module);
            Assert.Empty(added.Children);
            explorer.RemoveObjectCommand.Execute(added);
            // Removing the module and then the added device leaves the ARN-T and its loaded copy.
            Assert.Equal(2, explorer.CurrentConfigurations.Count);
        }

        [Fact]
        public void SelectionMovesOffTheDeviceAModuleWasAddedTo()
        {
            // This test needs no device connection; Create is used only to get a wired explorer.
            var explorer = Editor.Create().ConfigurationExplorerViewModel;
            new AddDeviceViewModel(explorer.OnDeviceCreatorTypeSelected).ConfirmCommand.Execute(ConfigurationObjectDatabase.GetDevice(typeof(CZAZNT_MLG)));
            var device = explorer.CurrentConfigurations.Last();
            explorer.OnModuleCreatorTypeSelected(ConfigurationObjectDatabase.GetAvailableModules(device.ConfObj).OfType<CZAZNT_MWE_Model>().First());

            var module = Assert.Single(device.Children);
            // Selecting the module must take the selection away from its device, so only one node
            // is marked as selected.
            explorer.CurrentlySelected = module;
            Assert.True(module.IsSelected);
            Assert.False(device.IsSelected);
        }
    }
}
