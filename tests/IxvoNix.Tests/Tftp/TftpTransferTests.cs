/*
 * Round-trips files through TftpClient against the device's TFTP port. RoundTrip uploads random
 * bytes with one client, downloads them with another, and checks the reported total and the
 * content. The sizes cover a partial last block (1300) and a whole number of blocks (1024). A
 * missing file checks that an error packet surfaces as a TftpException carrying the server's text.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TALMEREN.Tftp.Client;
using TALMEREN.Tftp.Exceptions;
using Xunit;

namespace IxvoNix.Tests.Tftp
{
    /// <summary>
    /// PLC files through TftpClient over UDP to stubs/Device, as CZAZNTPlcController transfers
    /// them. One class, so the transfers run one at a time as the device serves them.
    /// </summary>
    public class TftpTransferTests
    {
        private static TftpClient CreateClient() => new TftpClient(IPAddress.Loopback, DeviceStandIn.TftpPort);

        private static async Task RoundTrip(string remote, int length)
        {
            var content = new byte[length];
            // Seeding Random with the length makes each size's content repeat from run to run.
            new Random(length).NextBytes(content);
            string upload = Path.GetTempFileName();
            string download = Path.GetTempFileName();
            File.WriteAllBytes(upload, content);

            using (var client = CreateClient())
            {
                Assert.True(await client.UploadAsync(remote, upload));
            }
            long reported = 0;
            using (var client = CreateClient())
            {
                // Each report overwrites reported, so it ends holding the total from the last
                // report.
                client.OnProgress += (sender, progress) => reported = progress.TotalBytesCount;
                Assert.True(await client.DownloadAsync(remote, download));
            }

            Assert.Equal(length, reported);
            Assert.Equal(content, File.ReadAllBytes(download));
        }

        [Fact]
        public async Task UploadedProgramIsDownloadedTheSame()
        {
            await RoundTrip("/mt/plc/prg.bin", 1300);
        }

        [Fact]
        public async Task FileOfWholeBlocksEndsWithEmptyBlock()
        {
            await RoundTrip("/mt/plc/prg.src", 1024);
        }

        [Fact]
        public async Task ErrorPacketFailsTheTransferWithItsMessage()
        {
            using var client = CreateClient();

            var error = await Assert.ThrowsAsync<TftpException>(() => client.DownloadAsync("/mt/plc/missing.bin", Path.GetTempFileName()));

            Assert.Equal("File not found", error.Message);
        }
    }
}
