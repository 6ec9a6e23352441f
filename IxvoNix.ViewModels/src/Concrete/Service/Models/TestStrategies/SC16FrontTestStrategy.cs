/*
 * Runs a round-trip write test on an SC16 front panel view model. It writes a minimum and then a
 * maximum configuration to the device, reads each back and compares it with a clone taken before
 * writing. The maximum step also gives every LED one track duplication per track of the first MWE
 * found under the parent, and these are checked by a separate address comparison. Finally it
 * restores the configuration cloned at the start, writes and fetches it, sets the application
 * status and returns whether all comparisons passed.
 */
using System.Threading.Tasks;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using System;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using System.Linq;
using IxvoNix.Core.ConcreteModels.MWE;
using Common.Library;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies
{
    public class SC16FrontTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(Base.ModuleBaseViewModel target)
        {
            if (!(target is SC16Front_ViewModel moduleViewModel))
                throw new ArgumentException("Test target is not of type MWE");

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SC16 Front Test Start *************************************");

            SC16Front_Model FrontObject = moduleViewModel.ConfObj as SC16Front_Model;

            // Snapshot taken before any change; it is used at the end to restore the device.
            SC16Front_Model startConfig = FrontObject.DeepClone();
            bool result = true;

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration");
            ConstructMinConfiguration(FrontObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration");
            // The expected copy is cloned before writing and marked IN_SYNC with PRODUCENT access,
            // while the live object is set to CONNECTED before the write; the fetched live object
            // is then compared against this copy.
            SC16Front_Model minimumConfig = FrontObject.DeepClone();
            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.PRODUCENT);
            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);
            // The &= operator keeps a failure from any earlier comparison.
            result &= DeepCompareParameters(FrontObject, minimumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration");
            ConstructMaxConfiguration(FrontObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration");
            foreach (var group in FrontObject.LEDGroups)
            {
                group.Header = "LED TEST HEADER";
                foreach (var x in group.LEDs)
                {
                    x.Header = "LED TEST HEADER";
                }
            }
            // Only the first MWE under the parent configuration is used; if none is found, this
            // throws.
            MWE_Model maxCuObject = target.Parent.ConfObj.FindChildrenOfType<MWE_Model>()
                                                            .FirstOrDefault() ?? throw new Exception("Could not find MWE");

            foreach (var x in FrontObject.LEDGroups)
            {
                foreach (var y in x.LEDs)
                {
                    // Clearing first means each LED ends with exactly one entry per track, e.g. an
                    // MWE with 4 tracks gives every LED 4 duplications.
                    y.TrackSignalDuplications.Clear();
                    foreach (var track in maxCuObject.GetTracks())
                    {
                        y.TrackSignalDuplications.Add(TrackDuplication.CreateFromTrack(track));
                    }
                }

            }
            // Max config
            SC16Front_Model maximumConfig = FrontObject.DeepClone();
            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.PRODUCENT);


            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);
            result &= DeepCompareParameters(FrontObject, maximumConfig);

            //special comparing TRACK SIGNAL
            for (int i = 0; i < FrontObject.LEDGroups.Count; i++)
            {
                for (int j = 0; j < FrontObject.LEDGroups[i].LEDs.Count; j++)
                {
                    // Lists are matched by index, so group i and LED j of the fetched object are
                    // compared with the same positions in the expected copy; a count mismatch
                    // fails the test and skips the address check for that LED.
                    if(FrontObject.LEDGroups[i].LEDs[j].TrackSignalDuplications.Count != maximumConfig.LEDGroups[i].LEDs[j].TrackSignalDuplications.Count)
                    {
                        Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Track duplications count different");
                        result = false;
                        continue;
                    }
                    for (int k = 0; k < FrontObject.LEDGroups[i].LEDs[j].TrackSignalDuplications.Count; k++)
                    {
                        if(FrontObject.LEDGroups[i].LEDs[j].TrackSignalDuplications[k].Address != maximumConfig.LEDGroups[i].LEDs[j].TrackSignalDuplications[k].Address)
                        {
                            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Track duplications addresses different");
                            result = false;
                        }
                    }
                }
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration");
            for(int i = 0; i < FrontObject.LEDGroups.Count; i++)
            {
                for (int j = 0; j < FrontObject.LEDGroups[i].LEDs.Count; j++)
                {
                    // Track duplications are set back from the start snapshot here, separately
                    // from CopyParameters below.
                    FrontObject.LEDGroups[i].LEDs[j].TrackSignalDuplications = startConfig.LEDGroups[i].LEDs[j].TrackSignalDuplications;
                }
            }
            CopyParameters(startConfig, FrontObject);

            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);
            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);

            // The status is reported here as well as returned to the caller.
            if (result)
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            else
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");



            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MWE Test finished *************************************");
            return result;
        }

    }
}
