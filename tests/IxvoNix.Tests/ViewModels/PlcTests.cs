using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT;
using IxvoNix.Core.Enums;
using IxvoNix.Core.Interfaces;
using IxvoNix.Logic;
using IxvoNix.Logic.Enums;
using IxvoNix.Logic.Ladder.Elements;
using IxvoNix.Logic.ViewModels;
using IxvoNix.Tests.Device;
using IxvoNix.Tests.Logic;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    public class PlcTests : IDisposable
    {
        public void Dispose() => Editor.StopAll();

        /// <summary>
        /// WriteToDeviceCommand's steps past its access check and confirmation box, which no test
        /// passes: compile, store file padded to the device's size, both uploaded, the store file
        /// under the type of EditorType.
        /// </summary>
        private static async Task WriteAsync(LogicConfiguratorMainViewModel configurator, IManagesPlc plc)
        {
            var storeType = (PlcFileType)typeof(LogicConfiguratorMainViewModel).GetMethod("GetPlcFileTypeFromEditorType", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(configurator, new object[] { configurator.EditorType });
            string binary = Path.GetTempFileName(), store = Path.GetTempFileName();
            Assert.True(configurator.CurrentEditor.WriteToFileBinary(binary), string.Join("; ", configurator.CurrentEditor.ConsoleMessages));
            Assert.True(configurator.CurrentEditor.WriteToStoreFile(store));
            typeof(LogicConfiguratorMainViewModel).GetMethod("PadStoreFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(configurator, new object[] { store });
            Assert.True(await plc.PlcController.UploadAsync(binary, PlcFileType.Compiled));
            Assert.True(await plc.PlcController.UploadAsync(store, storeType));
        }

        /// <summary>
        /// The read ends in a message box, which cannot open here; the editor is filled before it.
        /// </summary>
        private static Task ReadAsync(LogicConfiguratorMainViewModel configurator) => Record.ExceptionAsync(configurator.ReadFromDeviceCommand.ExecuteAsync);

        [Fact]
        public async Task ProgramIsWrittenToTheDeviceAndReadBackOverTftp()
        {
            var (editor, device) = await Editor.OpenAsync(DeviceImages.Czaznt(), 30000);
            editor.BufferManagerVm.DeviceChanged(null, null);
            // The device's TFTP endpoint, as its Ethernet port configuration names it, pointed at
            // the stand-in's TFTP server on this machine.
            var ethernet = ((CZAZNT_MLG)device.ConfObj).CommPorts.OfType<CZAZNTEthernetCommPort>().First();
            ethernet.IPAddr = IPAddress.Loopback.GetAddressBytes();
            var tftp = ethernet.Protocols.First(p => p.Name == "TFTP");
            tftp.Port = (ushort)DeviceStandIn.TftpPort;
            tftp.Enabled = true;
            var plc = Assert.IsAssignableFrom<IManagesPlc>(device);
            Settings.Load();
            // As MainWindow opens the logic configurator on the first configuration managing a PLC.
            var configurator = new LogicConfiguratorMainViewModel(plc);
            // The menu queries its commands whenever it likes; with no device that opens no message
            // box (none can open here), which is kept for the user's own click.
            Assert.True(new LogicConfiguratorMainViewModel().ReadFromDeviceCommand.CanExecute(null));

            configurator.EditorType = EditorType.InstructionList;
            var list = (InstructionListEditorViewModel)configurator.CurrentEditor;
            string program = "PROGRAM main\nLD %I1.2\nST %Q1.2\nEND_PROGRAM\n";
            list.UserCode = program;
            await WriteAsync(configurator, plc);
            list.UserCode = "";
            await ReadAsync(configurator);
            Assert.Equal(program, list.UserCode);

            configurator.EditorType = EditorType.Ladder;
            var ladder = (LadderDiagramEditorViewModel)configurator.CurrentEditor;
            LadderTests.Add(ladder, new NormallyOpenContact(), 0, 1, "%I1.2");
            LadderTests.Add(ladder, new Coil(), 0, 3, "%Q1.2");
            await WriteAsync(configurator, plc);
            LadderTests.Add(ladder, new Coil(), 1, 3, "%Q1.2");
            configurator.EditorType = EditorType.InstructionList;
            await ReadAsync(configurator);
            Assert.Same(ladder, configurator.CurrentEditor);
            Assert.IsType<Coil>(ladder.Program[0][3].Content);
            Assert.IsNotType<Coil>(ladder.Program[1][3].Content);

            // The ladder read, changed and written again goes to the ladder's store file.
            Assert.Equal(EditorType.Ladder, configurator.EditorType);
            LadderTests.Add(ladder, new NormallyOpenContact(), 1, 1, "%I1.2");
            LadderTests.Add(ladder, new Coil(), 1, 3, "%Q1.2");
            await WriteAsync(configurator, plc);
            LadderTests.Add(ladder, new Coil(), 2, 3, "%Q1.2");
            await ReadAsync(configurator);
            Assert.IsType<Coil>(ladder.Program[1][3].Content);
            Assert.IsNotType<Coil>(ladder.Program[2][3].Content);
        }
    }
}
