using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConnectionPorts.Specialized.CZAZNT;
using IxvoNix.Core.Enums;
using IxvoNix.Core.Interfaces;
using IxvoNix.Tests.Device;
using IxvoNix.ViewModels;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    public class PlcTests : IDisposable
    {
        public void Dispose() => Editor.StopAll();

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
            string program = Path.GetTempFileName();
            File.WriteAllBytes(program, Enumerable.Range(0, 1500).Select(i => (byte)i).ToArray());

            var plc = Assert.IsAssignableFrom<IManagesPlc>(device);
            Assert.True(plc.IsConnected);
            Assert.True(await plc.PlcController.UploadAsync(program, PlcFileType.Compiled));
            string read = await plc.PlcController.DownloadAsync(PlcFileType.Compiled);

            Assert.Equal(File.ReadAllBytes(program), File.ReadAllBytes(read));
        }
    }
}
