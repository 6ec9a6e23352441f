/*
 * Runs a round-trip configuration test on an ATS3 front module. It keeps a deep copy of the
 * starting configuration, then writes a minimum and a maximum configuration to the device. Each is
 * read back and compared with a copy taken just before its write. The maximum pass also gives
 * every LED twelve logical point duplications and checks their numbers and negation flags one by
 * one. Any failed check clears the result, but all steps still run, the saved configuration is
 * written back last, and the outcome is reported as a status and returned.
 */
using IxvoNix.ViewModels.Base;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.Core.ConcreteModels.MLC.Concrete;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels;
using IxvoNix.Core.ConcreteModels.MLC;
using System.Collections.Generic;
using Common.Library;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ATS3
{
    public class ATS3FrontTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            ATS3Front_ViewModel front_viewmodel = target as ATS3Front_ViewModel;

            if (front_viewmodel == null)
            {
                // The target must be an ATS3Front_ViewModel; any other view model, or null, stops
                // here before anything is written.
                throw new System.ArgumentException("Test target is not of type MWE");
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* ATS3 Front Test Start *************************************");
            ATS3Front_Model FrontObject = front_viewmodel.ConfObj as ATS3Front_Model;
            // Copied before any change so the device can be put back to this configuration at the
            // end; later edits to FrontObject do not reach this copy.
            ATS3Front_Model startConfig = Cloner.DeepClone(FrontObject);

            bool result = true;

            //TEST 1 -  Minimum configuration

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration");
            ConstructMinConfiguration(FrontObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration");
         
            // The expected copy is taken after the minimum values are built but before the state
            // change, then given IN_SYNC and CONFIGURATION_LEVEL_1, so the read-back object is
            // compared against those values rather than against CONNECTED.
            ATS3Front_Model minimumConfig = Cloner.DeepClone(FrontObject);

            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);

            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(IxvoNix.Core.ACCESS_LEVEL.CONFIGURATION_LEVEL_1);


            // Write, then fetch: the fetch refills FrontObject with what the device returns, so
            // the following comparison checks the device and not the in-memory edits.
            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);


            // The &= form still calls every comparison after an earlier failure, so all
            // differences get logged.
            result &= DeepCompareParameters(FrontObject, minimumConfig);


            // TEST 2 - Maximum configuration
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration");
            ConstructMaxConfiguration(FrontObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration");

            foreach (LEDGroup ledGroup in FrontObject.LEDGroups)
            {
                ledGroup.Header = "LED TEST HEADER";
                foreach (LED led in ledGroup.LEDs)
                {
                    led.Header = "LED TEST HEADER";
                }
            }

            byte logicalTestAddress = 0;
            bool isNegation = false;
           
            foreach (LEDGroup ledGroup in FrontObject.LEDGroups)
            {
                foreach (LED led in ledGroup.LEDs)
                {
                    List<LogicalPointDuplication> logicalPointDuplications = new List<LogicalPointDuplication>();
                    // Each LED gets twelve entries. Numbers run on across LEDs (first LED 0 to 11,
                    // second 12 to 23), and the negation flag alternates starting with true,
                    // because isNegation is flipped before it is stored. logicalTestAddress is a
                    // byte, so past 255 it wraps to 0 unless overflow checking is on.
                    for (int i = 0; i < 12; ++i)
                    {
                        logicalPointDuplications.Add(new LogicalPointDuplication { Number = logicalTestAddress++, IsNegation = isNegation = !isNegation });
                    }
                    led.LogicalPointDuplications = new SafeObservableCollection<LogicalPointDuplication>(logicalPointDuplications);
                }
            }

            ATS3Front_Model maximumConfig = Cloner.DeepClone(FrontObject);

            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);

            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(IxvoNix.Core.ACCESS_LEVEL.CONFIGURATION_LEVEL_1);


            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);


            result &= DeepCompareParameters(FrontObject, maximumConfig);

            // comparing maximum configuration for LEDs
            for (int i = 0; i < FrontObject.LEDGroups.Count; ++i)
            {
                for (int l = 0; l < FrontObject.LEDGroups[i].LEDs.Count; ++l)
                {
                    // A count mismatch is reported on its own; the element loop below stops at the
                    // shorter list, so it never indexes past either one.
                    if (FrontObject.LEDGroups[i].LEDs[l].LogicalPointDuplications.Count != maximumConfig.LEDGroups[i].LEDs[l].LogicalPointDuplications.Count)
                    {
                        Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, "LogicalPointDuplications count different");
                        result = false;
                    }

                    for (int m = 0; m < System.Math.Min(FrontObject.LEDGroups[i].LEDs[l].LogicalPointDuplications.Count, maximumConfig.LEDGroups[i].LEDs[l].LogicalPointDuplications.Count); ++m)
                    {
                        if (FrontObject.LEDGroups[i].LEDs[l].LogicalPointDuplications[m].Number != maximumConfig.LEDGroups[i].LEDs[l].LogicalPointDuplications[m].Number)
                        {
                            Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, "LogicalPointDuplications addresses different");
                            result = false;
                        }

                        if (FrontObject.LEDGroups[i].LEDs[l].LogicalPointDuplications[m].IsNegation != maximumConfig.LEDGroups[i].LEDs[l].LogicalPointDuplications[m].IsNegation)
                        {
                            Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, "LogicalPointDuplications negation setting different");
                            result = false;
                        }
                    }
                }
            }


            // Revert configuration
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration");

            // Restores the values saved at the start; the state is set to CONNECTED again, as
            // before each earlier write.
            CopyParameters(startConfig, FrontObject);

            FrontObject.ChangeState(DEVICE_STATE.CONNECTED);

            await WriteConfigurationDataAsync(FrontObject);
            await FetchConfigurationDataAsync(FrontObject);

            if (result)
            {
                Reporter.Status(IxvoNix.Core.APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(IxvoNix.Core.APPLICATION_STATUS.ERROR, "Test failed");
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MWE Test finished *************************************");
          
            return result;
        }     
    }
}
