using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ClosedXML.Excel;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.ViewModels;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    /// <summary>
    /// The IEC points export of the device pages onto the program's template.
    /// </summary>
    public class IecExportTests : IDisposable
    {
        public void Dispose() => Editor.StopAll();

        /// <summary>
        /// What the page's ExportToExcelCommand runs once the save dialog (WPF, which does not run
        /// here) has given the path. The template is a resource of the entry assembly, the program
        /// when it runs, so the program is made the entry assembly meanwhile.
        /// </summary>
        private static XLWorkbook Export(ModuleBaseViewModel page)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            var host = Assembly.GetEntryAssembly();
            Assembly.SetEntryAssembly(Assembly.Load("IxvoNix"));
            try
            {
                const BindingFlags Protected = BindingFlags.Instance | BindingFlags.NonPublic;
                typeof(MLGViewModel).GetMethod("CreateBaseFileOnPath", Protected).Invoke(page, new object[] { path });
                page.GetType().GetMethod("ExportIECPointsToExcelOnFilepath", Protected).Invoke(page, new object[] { path, page.ConfObj });
            }
            finally
            {
                Assembly.SetEntryAssembly(host);
            }
            return new XLWorkbook(path);
        }

        [Fact]
        public async Task ExportWritesTheDevicesNamePortsAndTracks()
        {
            var (_, page) = await Editor.OpenArntAsync();
            var arnt = (MLGBase)page.ConfObj;

            using (var workbook = Export(page))
            {
                var sheet = workbook.Worksheet("KODY IEC_SSIN");
                var mwe = arnt.Children.OfType<MWE_Model>().Single();
                Assert.StartsWith("Urządzenie " + arnt.Name, sheet.Cell("B3").GetString());
                Assert.Contains("Numer seryjny: 123456", sheet.Cell("B4").GetString());
                Assert.Equal(arnt.CommPorts[0].Name, sheet.Cell("L4").GetString());
                // First point: the MWE's first track, numbered 1, FUN = module address, INF = track.
                Assert.Equal(1, sheet.Cell("B7").GetValue<int>());
                Assert.Equal(mwe.Address, sheet.Cell("D7").GetValue<int>());
                Assert.Equal(mwe.Tracks[0].Address, sheet.Cell("E7").GetValue<int>());
                Assert.Equal("Wejscie 1", sheet.Cell("F7").GetString());
                Assert.Equal("WE", sheet.Cell("G7").GetString());
                Assert.Contains(sheet.Column("G").CellsUsed(), c => c.GetString() == "WY");
            }
        }

        /// <summary>
        /// SC16 and ATS-3 pages export through exporters of their own.
        /// </summary>
        [Theory]
        [InlineData(typeof(SC16_MLG))]
        [InlineData(typeof(ATS3_MLG))]
        public void DevicesWithTheirOwnExporterWriteTheirName(Type deviceType)
        {
            ViewModelDatabase.Load();
            var explorer = new EditorViewModel().ConfigurationExplorerViewModel;
            new AddDeviceViewModel(explorer.OnDeviceCreatorTypeSelected).ConfirmCommand.Execute(ConfigurationObjectDatabase.GetDevice(deviceType));
            var page = explorer.CurrentConfigurations.Last();

            using (var workbook = Export(page))
            {
                Assert.StartsWith("Urządzenie " + page.ConfObj.Name, workbook.Worksheet("KODY IEC_SSIN").Cell("B3").GetString());
            }
        }
    }
}
