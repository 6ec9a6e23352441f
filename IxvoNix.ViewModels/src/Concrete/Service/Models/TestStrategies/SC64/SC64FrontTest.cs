/*
 * Runs a write-and-read-back test on an SC64 front module. The current configuration is saved
 * first. A minimum and then a maximum configuration are built in memory, written to the device,
 * fetched back and compared with a deep-cloned snapshot of what was written, and the saved
 * configuration is written back at the end. In the maximum pass every LED also gets one track
 * duplication per track of the MWE module under the target's parent, and those duplications are
 * compared separately by count and address. Every check is ANDed into one result, which sets the
 * application status and is returned.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLC;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64
{
    public class SC64FrontTest : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {

            // Any target that is not an SC64Front_ViewModel is rejected before anything is logged
            // or changed on the device.
            if (!(target is SC64Front_ViewModel vm))
            {
                throw new ArgumentException("Test target is not of type MWE");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SC16 Front Test Start *************************************", null);
            SC64Front_Model FrontObject = vm.ConfObj as SC64Front_Model;
            // Deep copy of the configuration before the test; its values and its track duplication
            // collections are what the last write restores.
            SC64Front_Model startConfig = Cloner.DeepClone(FrontObject);
            bool result = true;
            //Test Configuration
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration", null);

            //Construct Min configuration in memory
            ConstructMinConfiguration(FrontObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration", null);

            //Write Minimum configuration
            var minimumConfig = Cloner.DeepClone(FrontObject);
            // The live object is set back to CONNECTED before the write, while only the expected
            // snapshot is stamped IN_SYNC at configuration level 1 before DeepCompareParameters
            // compares the two.
            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            //WRITE CONFIG
            await WriteConfigurationDataAsync(FrontObject);
            // The fetch replaces the in-memory values with what the device returns, so the
            // comparison below checks the read-back and not the values just written.
            await FetchConfigurationDataAsync(FrontObject);
            //Compare that front is equal to minimum config
            result &= DeepCompareParameters(FrontObject, minimumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration", null);

            //Construct max configuration in memory 
            ConstructMaxConfiguration(FrontObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration", null);

            //Write Maximum configuration
            foreach (LEDGroup ledGroup in FrontObject.LEDGroups)
            {
                ledGroup.Header = "LED TEST HEADER";
                foreach (var led in ledGroup.LEDs)
                {
                    led.Header = "LED TEST HEADER";
                }
            }

            // Only the first MWE model among the parent's children is used; if there is none, the
            // test throws here after the minimum configuration has already been written.
            var mweModule = target.Parent.ConfObj.FindChildrenOfType<MWE_Model>().FirstOrDefault() ?? throw new Exception("Could not find MWE");

            foreach (var ledGroup in FrontObject.LEDGroups)
            {
                foreach (var led in ledGroup.LEDs)
                {
                    // Clearing first leaves each LED with exactly one entry per MWE track instead
                    // of adding to what it had; with 16 tracks every LED ends up with 16
                    // duplications in track order.
                    led.TrackSignalDuplications.Clear();
                    foreach (var track in mweModule.GetTracks())
                    {
                        led.TrackSignalDuplications.Add(TrackDuplication.CreateFromTrack(track));
                    }
                }
            }

            //Write config
            var maximumConfig = Cloner.DeepClone(FrontObject);
            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);

            //Compare that front is equal to maximum config
            result &= DeepCompareParameters(FrontObject, maximumConfig);

            // Both loops stop at the smaller of the two counts, so extra groups or LEDs on either
            // side are not checked and cannot cause an index error.
            for (int ledGroupIndex = 0; ledGroupIndex < FrontObject.LEDGroups.Count && ledGroupIndex < maximumConfig.LEDGroups.Count; ledGroupIndex++)
            {
                for (int ledIndex = 0; ledIndex < FrontObject.LEDGroups[ledGroupIndex].LEDs.Count && ledIndex < maximumConfig.LEDGroups[ledGroupIndex].LEDs.Count; ledIndex++)
                {
                    if (FrontObject.LEDGroups[ledGroupIndex].LEDs[ledIndex].TrackSignalDuplications.Count !=
                        maximumConfig.LEDGroups[ledGroupIndex].LEDs[ledIndex].TrackSignalDuplications.Count)
                    {
                        Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Track duplications count different", null);
                        result = false;
                        // When the counts differ, the address loop is skipped for this LED,
                        // because indexing both collections up to one count could run past the
                        // other.
                        continue;
                    }
                    for (int dupIndex = 0; dupIndex < FrontObject.LEDGroups[ledGroupIndex].LEDs[ledIndex].TrackSignalDuplications.Count; dupIndex++)
                    {
                        if (FrontObject.LEDGroups[ledGroupIndex].LEDs[ledIndex].TrackSignalDuplications[dupIndex].Address !=
                            maximumConfig.LEDGroups[ledGroupIndex].LEDs[ledIndex].TrackSignalDuplications[dupIndex].Address)
                        {
                            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Track duplications addresses different", null);
                            result = false;
                        }
                    }
                }
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration", null);

            //restore track duplication collections
            for (int ledGroupIndex = 0; ledGroupIndex < FrontObject.LEDGroups.Count; ledGroupIndex++)
            {
                for (int ledIndex = 0; ledIndex < FrontObject.LEDGroups[ledGroupIndex].LEDs.Count; ledIndex++)
                {
                    // The collections are put back from the starting snapshot by reference and
                    // indexed with the live object's bounds, so the snapshot must have at least as
                    // many groups and LEDs as the live object or this throws.
                    FrontObject.LEDGroups[ledGroupIndex].LEDs[ledIndex].TrackSignalDuplications = startConfig.LEDGroups[ledGroupIndex].LEDs[ledIndex].TrackSignalDuplications;
                }
            }

            //Write Starting configuration
            CopyParameters(startConfig, FrontObject);
            // The starting configuration is written back whatever the result, and its read-back is
            // not compared.
            FrontObject.ChangeState(Core.DEVICE_STATE.CONNECTED);

            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);

            if (result)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MWE Test finished *************************************", null);
            return result;
        }
    }
}
