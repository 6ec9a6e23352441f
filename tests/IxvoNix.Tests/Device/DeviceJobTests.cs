/*
 * Runs the Core device jobs against device images served on local ports: discovery by scanning a
 * link, writing configurations and fetching them again, reading safety and logic-point settings,
 * service orders, clock setting, calendar transfer and raw scripts. Each test fetches or connects
 * a model through DeviceImages and changes or orders something through Tasks, a task class, a time
 * strategy or a view-model command. It then checks the result by a fresh fetch or by reading a
 * register on the image's Modbus port. Writes persist in the images, so tests that change a value
 * derive the new one from the fetched one and compare against that instead of a fixed number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Connect.Mediums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAN;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarTasks;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.ConcreteSafetyModules;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Modules;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.NAD;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.Data;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.Scripts;
using IxvoNix.Tests.ViewModels;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using Xunit;

namespace IxvoNix.Tests.Device
{
    /// <summary>
    /// The device jobs of the view models, one layer down: the same Core classes against the
    /// stand-in's device images.
    /// </summary>
    public class DeviceJobTests
    {
        [Fact]
        public async Task ConnectingDiscoversTheDeviceAndItsModules()
        {
            // ConnectionProviderViewModel: a search connection from the settings (default address
            // 127.0.0.1), scan the link, take the first device found, stop the scan. The CZAZ-NT
            // (unit 248) is taken as from the recent connections.
            Settings.Load();
            // A timeout of 200 keeps each probe of the scan short; medium, protocol and port point
            // the search at the ARN-T image's TALMEREN port.
            Settings.Properties.Timeout = 200;
            Settings.Properties.MediumType = MEDIUM_TYPE.ETHERNET;
            Settings.Properties.ProtocolType = PROTOCOL_TYPE.TALMEREN;
            Settings.Properties.DestinationPort = DeviceImages.ArntTalmerenPort;
            // Create takes no arguments, so the settings assigned above are what shape the search
            // connection; they must be set before this call.
            var search = DeviceConnectionFactory.Create();
            Assert.True(await search.Start());
            var stop = new CancellationTokenSource();
            var found = new Found(stop);
            // The scan only ends here through cancellation: Found cancels the token on its first
            // report, so ScanForDevice throws OperationCanceledException. A scan that returned
            // without throwing would fail this assertion.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Tasks.ScanForDevice(search, found, stop.Token));

            // The first device reported is expected at interface address 1 with the ARN-T type id.
            Assert.Equal(1, found.Connection.DeviceInterfaceAddress);
            Assert.Equal(DeviceImages.ARNT, found.Connection.DeviceTypeID);
            // Only the ARN-T comes from the scan; the CZAZ-NT is connected from its own image
            // connection.
            var arnt = await DeviceImages.ConnectAsync<ARNT_MLG>(found.Connection);
            var czaznt = await DeviceImages.ConnectAsync<CZAZNT_MLG>(DeviceImages.Czaznt());

            // Types and addresses are compared position by position, so the children must come
            // back in this order: CZAZ-NT modules at 7, 10 and 11, ARN-T modules at 1, 2, 3 and 5.
            Assert.Equal(new[] { typeof(CZAZNT_MAN_Model), typeof(CZAZNT_MWE_Model), typeof(CZAZNT_SOLVATIX_Model) }, czaznt.Children.Select(c => c.GetType()));
            Assert.Equal(new[] { 7, 10, 11 }, czaznt.Children.Select(c => (int)c.Address));
            Assert.Equal(new[] { typeof(MWE_Model), typeof(SOLVATIX_Model), typeof(NAD_Model), typeof(ARNTFront_Model) }, arnt.Children.Select(c => c.GetType()));
            Assert.Equal(new[] { 1, 2, 3, 5 }, arnt.Children.Select(c => (int)c.Address));
        }

        /// <summary>
        /// Progress sink for the scan: keeps the reported connection and cancels the scan's token.
        /// </summary>
        private sealed class Found : IProgress<DeviceConnection>
        {
            private readonly CancellationTokenSource _stop;

            public Found(CancellationTokenSource stop) => _stop = stop;

            /// <summary>
            /// Holds the latest reported connection; null until Report runs.
            /// </summary>
            public DeviceConnection Connection { get; private set; }

            public void Report(DeviceConnection value)
            {
                Connection = value;
                // Cancelling here is what makes ScanForDevice throw the exception the test awaits.
                _stop.Cancel();
            }
        }

        [Fact]
        public async Task ChangedSettingIsWrittenAndFetchedAgain()
        {
            var czaznt = await DeviceImages.FetchAsync<CZAZNT_MLG>(DeviceImages.Czaznt());
            // The image's overcurrent function, named from the database (CZAZNT_SAFETY_MODULES).
            Assert.Contains(czaznt.SafetyModules, m => m.Ident == "51");
            // The new address is derived so it always differs from the old one: v % 200 + 1 maps
            // 247 to 48 and 5 to 6. No byte value maps to itself, so the later comparison can only
            // pass if the write took effect.
            byte address = (byte)(czaznt.Localization.DeviceCommunicationAddress % 200 + 1);
            czaznt.Localization.DeviceCommunicationAddress = address;
            // The ProgressObserver only receives progress; CancellationToken.None means the write
            // cannot be cancelled.
            await Tasks.WriteConfiguration(czaznt, new ProgressObserver(), CancellationToken.None);

            var arnt = await DeviceImages.FetchAsync<ARNT_MLG>(DeviceImages.Arnt());
            // Same derivation for the regulation time, e.g. 30 becomes 31 and 200 becomes 1.
            byte time = (byte)(arnt.RegulationTimeLeft % 200 + 1);
            arnt.RegulationTimeLeft = time;
            await Tasks.WriteConfiguration(arnt, new ProgressObserver(), CancellationToken.None);

            // Both models are expected in IN_SYNC once their writes have completed.
            Assert.Equal(DEVICE_STATE.IN_SYNC, czaznt.State);
            Assert.Equal(DEVICE_STATE.IN_SYNC, arnt.State);
            // A fresh fetch is compared, not the written object, so the value has to come back
            // from the device image.
            Assert.Equal(address, (await DeviceImages.FetchAsync<CZAZNT_MLG>(DeviceImages.Czaznt())).Localization.DeviceCommunicationAddress);
            var arntAgain = await DeviceImages.FetchAsync<ARNT_MLG>(DeviceImages.Arnt());
            Assert.Equal(time, arntAgain.RegulationTimeLeft);
            // Settings beside it come back as they were (the image's 1050, little-endian in tens).
            Assert.Equal(1050, arntAgain.TransformerMeasurementSettings[0].VoltageBigger);
        }

        [Fact]
        public async Task SafetyFunctionSettingsAreFetchedAsTheDeviceHoldsThem()
        {
            var czaznt = await DeviceImages.FetchAsync<CZAZNT_MLG>(DeviceImages.Czaznt());

            // Slot 0 of the image: the overcurrent function's floats, IEEE-754 high word first.
            var overcurrent = czaznt.SafetyModules.OfType<IDE_51>().First();
            // Float equality here is exact, so the decoded values must match the image's stored
            // values bit for bit.
            Assert.Equal(1.2f, overcurrent.StartingCurrent);
            Assert.Equal(0.95f, overcurrent.ReversionFactor);
        }

        [Fact]
        public async Task LogicPointBoundWithoutAMaskBitIsRead()
        {
            var arnt = await DeviceImages.FetchAsync<ARNT_MLG>(DeviceImages.Arnt());
            // The image's logic point pages as a cleared device holds them: the first slot of page
            // 8 bound to address 0, its mask byte four pages on left 0.
            var pages = arnt.Translate();
            // Byte 1 of page 8 and byte 1 of page 12 are cleared to match the layout described
            // above.
            pages[8][1] = 0;
            pages[12][1] = 0;

            // Translate(pages) parses the edited pages back into the model. The assertion requires
            // that a slot bound to address 0 with no mask bit still gives a definition at page 8,
            // byte order 1, instead of being skipped.
            arnt.Translate(pages);

            Assert.Contains(arnt.LogicPointDefinitions, d => d.Page == 8 && d.ByteOrder == 1 && d.Address == 0);
        }

        [Fact]
        public async Task FrontPanelsOfBothCasesAreWrittenAndFetchedAgain()
        {
            var zsz = await DeviceImages.FetchAsync<ZSZ_MLG>(DeviceImages.Zsz());
            // Two front panels: address 20 with the default case number and 21 in case 1, so both
            // cases are written.
            zsz.Layout.Add(new Position { Module = typeof(ZSZFront_Model), Address = 20 });
            zsz.Layout.Add(new Position { Module = typeof(ZSZFront_Model), Address = 21, CaseNumber = 1 });
            await Tasks.WriteConfiguration(zsz, new ProgressObserver(), CancellationToken.None);
            Assert.Equal(DEVICE_STATE.IN_SYNC, zsz.State);

            var again = await DeviceImages.FetchAsync<ZSZ_MLG>(DeviceImages.Zsz());
            // Addresses are sorted before comparing, so the order in which the layout comes back
            // does not matter.
            Assert.Equal(new byte[] { 20, 21 }, again.Layout.Where(p => p.Module == typeof(ZSZFront_Model)).Select(p => p.Address).OrderBy(a => a));
            // The layout is cleared and written again so the panels added here do not stay in the
            // image for other tests.
            again.Layout.Clear();
            await Tasks.WriteConfiguration(again, new ProgressObserver(), CancellationToken.None);
        }

        [Fact]
        public async Task ServiceOrdersReachTheDeviceAndItsModule()
        {
            // ServiceControl's reset buttons (MLGViewModel) on the editor's ARN-T: the device, its NAD,
            // then its world window (the device's own reset counter).
            var (_, device) = await Editor.OpenArntAsync();
            // ConfObj is the Core ARN-T model behind the view model; its single NAD child is the
            // target of the second reset.
            var arnt = (ARNT_MLG)device.ConfObj;
            var nad = arnt.Children.OfType<NAD_Model>().Single();
            // The orders need configuration rights: the device's level-one password.
            Assert.True(AccessControl.Instance.LogIn(arnt, "1111".ToSecureString()));
            // Each order adds 1 to a counter on the unit's service page: device (field 0) at
            // 0x0E0B, NAD (field 3) at 0x480B; reset in byte 0, write-flash in byte 2.
            int port = DeviceImages.ViewModelsArntModbusPort;
            // Counters are read before the orders, and the checks compare against these baselines
            // because the image keeps its counts.
            int deviceResets = await DeviceImages.RegisterAsync(port, 0x0E0B);
            int deviceCommits = await DeviceImages.RegisterAsync(port, 0x0E0C);
            int moduleResets = await DeviceImages.RegisterAsync(port, 0x480B);
            var statuses = new List<string>();
            // Every status text is collected; only the module-reset success message is counted
            // later.
            Reporter.StatusEventHandler seen = (sender, status, text) => statuses.Add(text);
            Reporter.Instance.NewStatus += seen;

            // Device and NAD resets use the same command; only the target model differs.
            await ((MLGViewModel)device).RequestResetModuleCommand.ExecuteAsync(arnt);
            await ((MLGViewModel)device).RequestResetModuleCommand.ExecuteAsync(nad);
            // This order also counts on the device's reset counter, which is why the device
            // counter is expected to rise by 2 and the NAD counter by 1.
            await ((MLGViewModel)device).RequestResetWorldWindowCommand.ExecuteAsync();
            Reporter.Instance.NewStatus -= seen;
            // The configuration write happens while still logged in, before LogOut removes the
            // rights; the device commit counter is then expected to have risen by exactly 1.
            await Service.WriteConfig(arnt);
            AccessControl.Instance.LogOut();
            Editor.StopAll();

            // Three success statuses: one each for the device, the NAD and the world window.
            Assert.Equal(3, statuses.Count(text => text == UserMessages.ModuleResetSuccessfull));
            Assert.Equal(deviceResets + 2, await DeviceImages.RegisterAsync(port, 0x0E0B));
            Assert.Equal(deviceCommits + 1, await DeviceImages.RegisterAsync(port, 0x0E0C));
            Assert.Equal(moduleResets + 1, await DeviceImages.RegisterAsync(port, 0x480B));
        }

        [Fact]
        public async Task ClockSyncWritesTheComputedTime()
        {
            var czaznt = await DeviceImages.ConnectAsync<CZAZNT_MLG>(DeviceImages.Czaznt());
            var arnt = await DeviceImages.ConnectAsync<ARNT_MLG>(DeviceImages.Arnt());
            // The lower bounds are taken before setting and the upper bounds after fetching, so
            // each window spans the whole exchange plus a second either side. The CZAZ-NT is
            // checked against UTC and the ARN-T against local time.
            DateTime utc = DateTime.UtcNow, local = DateTime.Now;

            // Modbus devices keep UTC, TALMEREN devices local time.
            Assert.True(await czaznt.TimeStrategy.SetTimeAsync(czaznt, CancellationToken.None));
            Assert.True(await arnt.TimeStrategy.SetTimeAsync(arnt, CancellationToken.None));
            Assert.True(await czaznt.TimeStrategy.FetchTimeAsync(czaznt, CancellationToken.None));
            Assert.True(await arnt.TimeStrategy.FetchTimeAsync(arnt, CancellationToken.None));

            Assert.InRange(czaznt.Time, utc.AddSeconds(-1), DateTime.UtcNow.AddSeconds(1));
            Assert.InRange(arnt.Time, local.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public async Task CalendarEntriesAreWrittenAndReadBack()
        {
            var arnt = await DeviceImages.FetchAsync<ARNT_MLG>(DeviceImages.Arnt());
            // The target voltage depends on the current entry count, so each run adds an entry
            // different from the previous run's: with 2 entries it is 102, and the next run,
            // seeing 3, uses 103.
            int voltage = 100 + arnt.Calendar.Entries.Count;
            // Only the hour and minute of Time are checked after reading back.
            arnt.Calendar.Entries.Add(new CalendarEntry(0) { Time = new DateTime(2000, 1, 1, 12, 30, 0), TargetVoltage = voltage });
            await WriteCalendarTask.Run(arnt, CancellationToken.None);

            // A separately connected model is read, so FetchCalendarTask has to fill its calendar
            // from the device.
            var read = await DeviceImages.ConnectAsync<ARNT_MLG>(DeviceImages.Arnt());
            await FetchCalendarTask.Run(read, CancellationToken.None);

            Assert.Equal(DEVICE_STATE.IN_SYNC, arnt.State);
            // Equal counts show the write neither dropped nor duplicated entries.
            Assert.Equal(arnt.Calendar.Entries.Count, read.Calendar.Entries.Count);
            Assert.Contains(read.Calendar.Entries, e => e.TargetVoltage == voltage && e.Time.Hour == 12 && e.Time.Minute == 30);
            // The image's entries stay: 06:00 -> 105, 18:00 -> 100.
            Assert.Contains(read.Calendar.Entries, e => e.TargetVoltage == 105 && e.Time.Hour == 6);
        }

        [Fact]
        public void ScriptRunsOverItsOwnMedium()
        {
            // A Modbus TCP read of the active set register (0x0014) as raw bytes; ?? takes any byte.
            var script = Script.Parse($"OPEN: 127.0.0.1, {DeviceImages.CzazntModbusPort}\n"
                + "OUT: 00-07-00-00-00-06-F8-03-00-14-00-01 IN: 00-07-00-00-00-05-F8-03-02-??-??\n"
                + "OUT: 00-08-00-00-00-06-F8-03-00-14-00-01 IN: 00-08-00-00-00-05-F8-03-02-FF-FF\n");

            // The medium comes from the script's own OPEN line through MediumInfo, not from the
            // settings.
            string output = script.Run(MediumFactory.CreateMedium(DeviceConnection.CreateRequest(script.MediumInfo)));

            var lines = output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lines.Length);
            Assert.EndsWith(" OK", lines[1]);
            Assert.EndsWith("expected 00-08-00-00-00-05-F8-03-02-FF-FF", lines[3]);
        }

        [Fact]
        public void ScriptLoopBodyGoesOnPastALineOfTabs()
        {
            // An editor leaves a line of tabs inside the loop; both reads still run in each pass.
            var script = Script.Parse($"OPEN: 127.0.0.1, {DeviceImages.CzazntModbusPort}\n"
                + "FOR 2\n"
                + "\tOUT: 00-07-00-00-00-06-F8-03-00-14-00-01 IN: 00-07-00-00-00-05-F8-03-02-??-??\n"
                + "\t\n"
                + "\tOUT: 00-08-00-00-00-06-F8-03-00-14-00-01 IN: 00-08-00-00-00-05-F8-03-02-??-??\n");

            string output = script.Run(MediumFactory.CreateMedium(DeviceConnection.CreateRequest(script.MediumInfo)));

            var lines = output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            // Two passes of two pairs give eight lines. Every odd line is a result and must be OK,
            // so the tab-only line neither ends the loop body nor adds output.
            Assert.Equal(8, lines.Length);
            Assert.All(lines.Where((line, i) => i % 2 == 1), line => Assert.EndsWith(" OK", line));
        }
    }
}
