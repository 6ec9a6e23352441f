/*
 * Checks that the device pages created by the configuration explorer, and a module's track
 * logic-point view, are filled from the loaded tables. The first test adds devices through the
 * add-device confirm command and reads the newest page from the explorer. The second test builds a
 * track view directly and switches its duplication group.
 */
using System.Linq;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLG.ASD2;
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.ViewModels;
using IxvoNix.ViewModels.Concrete;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.MLG.CZAZNT;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using Xunit;

namespace IxvoNix.Tests.ViewModels
{
    /// <summary>
    /// The database tables the device pages read, through the pages the explorer creates.
    /// </summary>
    public class ProgramDataTests
    {
        [Fact]
        public void AddedDevicePagesReadTheirTables()
        {
            // The database is loaded before any view model is built, because the pages read their
            // tables when the explorer creates them.
            ViewModelDatabase.Load();
            var explorer = new EditorViewModel().ConfigurationExplorerViewModel;
            // Confirming with a device hands it to the explorer's callback, which appends that
            // device's page to CurrentConfigurations.
            var add = new AddDeviceViewModel(explorer.OnDeviceCreatorTypeSelected).ConfirmCommand;

            add.Execute(ConfigurationObjectDatabase.GetDevice(typeof(CZAZNT_MLG)));
            // The CZAZNT page is taken now because after the next add, Last() returns the ASD2
            // page.
            var measurements = ((CZAZNTViewModel)explorer.CurrentConfigurations.Last()).MeasurementsDisplayViewModel;
            add.Execute(ConfigurationObjectDatabase.GetDevice(typeof(ASD2_MLG)));
            var asd2 = (ASD2ViewModel)explorer.CurrentConfigurations.Last();

            Assert.NotEmpty(measurements.StatusMeasurements);
            Assert.NotEmpty(measurements.CountersMeasurements);
            Assert.NotEmpty(measurements.Measurements.Available);
            Assert.NotEmpty(asd2.LogicPointDefinitionsInputs);
        }

        [Fact]
        public void TrackLogicPointsOfferOnlyThePointsTheShownTrackLacks()
        {
            // As DefaultTrackView opens it: the track and its module's other tracks.
            var device = ConfigurationObjectDatabase.GetDevice<ATS3_MLG>();
            var module = ConfigurationObjectDatabase.GetModule<SOLVATIX_Model>();
            device.AddChild(module);
            // Track 1 gets a duplication numbered 3, so point 3 should be absent from the
            // definitions it is offered.
            module.Tracks[1].LogicalPointDuplications.Add(new LogicalPointDuplication { Number = 3 });

            var points = new SOLVATIXTrackLogicalPointsViewModel(module.Tracks[1], module.GetLogicPointManagers());
            Assert.DoesNotContain(points.CurrentDefinitions, d => d.Number == 3);

            // After switching the duplication group with -1, the test expects point 3 among the
            // offered definitions.
            points.SwitchDuplicationsGroupCommand.Execute(-1);
            Assert.Contains(points.CurrentDefinitions, d => d.Number == 3);
        }
    }
}
