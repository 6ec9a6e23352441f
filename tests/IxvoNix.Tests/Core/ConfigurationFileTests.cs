/*
 * Round-trips device configurations through the files written and read by the services chosen for
 * each device. In the CZAZNT_MLG format the text is letter-shifted, and a one-character edit makes
 * the reader return null. For SC16_MLG only the round trip of a changed value is checked.
 */
using System.IO;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.DataIO.FileHandlers;
using IxvoNix.Core.DataIO.FileHandlers.Writing;
using Xunit;

namespace IxvoNix.Tests.Core
{
    /// <summary>
    /// Save a configuration to a file and open it again, through the writer and reader the
    /// services pick for the device.
    /// </summary>
    public class ConfigurationFileTests
    {
        /// <summary>
        /// Loads the device catalogue once, before any test asks ConfigurationObjectDatabase for a
        /// device.
        /// </summary>
        static ConfigurationFileTests() => ConfigurationObjectDatabase.Load();

        private static string Save(ConfigurationObject device)
        {
            string path = Path.GetTempFileName();
            Assert.True(ConfigurationWriterService.Get(device).Write(device, path));
            return path;
        }

        /// <summary>
        /// Returns null when the reader refuses the file, and ChangedModbusDeviceFileIsRefused
        /// relies on that.
        /// </summary>
        private static ConfigurationObject Open(ConfigurationObject device, string path)
            => ConfigurationReaderService.Get(device).Read(new FileInfo(path));

        [Fact]
        public void ModbusDeviceFileIsCaesarShiftedAndOpensWithTheChange()
        {
            var device = ConfigurationObjectDatabase.GetDevice<CZAZNT_MLG>();
            // A value other than the default, so reading it back shows that it came from the file.
            device.Localization.DeviceCommunicationAddress = 123;

            string path = Save(device);
            var opened = Open(device, path) as CZAZNT_MLG;

            // "$type" shifted by the format's key.
            Assert.Contains("\"$zevk\"", File.ReadAllText(path));
            Assert.NotNull(opened);
            Assert.Equal(123, opened.Localization.DeviceCommunicationAddress);
        }

        [Fact]
        public void ChangedModbusDeviceFileIsRefused()
        {
            var device = ConfigurationObjectDatabase.GetDevice<CZAZNT_MLG>();
            string path = Save(device);
            // Changes a single character of an encoded token in the saved text.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"Jkboik\"", "\"Jkboij\""));

            Assert.Null(Open(device, path));
        }

        [Fact]
        public void OtherDeviceFileOpensWithTheChange()
        {
            var device = ConfigurationObjectDatabase.GetDevice<SC16_MLG>();
            // The same check for a device with another file format, where the file text itself is
            // not inspected.
            device.CloneAddress = 42;

            var opened = Open(device, Save(device)) as SC16_MLG;

            Assert.NotNull(opened);
            Assert.Equal(42, opened.CloneAddress);
        }
    }
}
