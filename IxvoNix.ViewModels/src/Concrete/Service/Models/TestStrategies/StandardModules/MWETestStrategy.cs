/*
 * Checks that an MWE module keeps both extremes of its configuration. The current values are
 * deep-cloned. The minimum and then the maximum configuration are each built in memory,
 * snapshotted, written, fetched back and compared with the snapshot. The saved values are then
 * copied back and written. The two comparison results are ANDed into the returned value, which
 * also chooses the status message.
 */
using Common.Library;
using IxvoNix.Core;
using System;
using System.Threading.Tasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MWE;
using IxvoNix.Core.ConcreteModels.MWE;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules
{
    public class MWETestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            
            // A target of any other type throws before logging starts.
            if (!(target is MWEViewModel vm))
            {
                throw new ArgumentException("Test target is not of type MWE");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MWE Test Start *************************************", null);
            MWE_Model MWEObject = vm.ConfObj as MWE_Model;
            // Stays untouched through both passes and is used only by CopyParameters at the end.
            MWE_Model startConfig = Cloner.DeepClone(MWEObject);
            bool result = true;
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration", null);

            //Construct Min configuration in memory
            ConstructMinConfiguration(MWEObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration", null);

            //Write Minimum configuration
            var minimumConfig = Cloner.DeepClone(MWEObject);
            // The live object is reset to CONNECTED before each write, while only the cloned
            // snapshot gets IN_SYNC and configuration level 1 for the comparison.
            MWEObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            //WRITE CONFIG
            await WriteConfigurationDataAsync(MWEObject);
            // The fetch overwrites the in-memory values with the device's values, so any parameter
            // the device stores differently shows up as a difference in the next comparison.
            await FetchConfigurationDataAsync(MWEObject);
            //Compare that MWE is equal to minimum config
            result &= DeepCompareParameters(MWEObject, minimumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration", null);

            //Construct max configuration in memory 
            ConstructMaxConfiguration(MWEObject); 

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration", null);

            //Write Maximum configuration
            var maximumConfig = Cloner.DeepClone(MWEObject);
            // Same preparation as before the minimum write.
            MWEObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            //WRITE & FETCH CONFIG
            await WriteConfigurationDataAsync(MWEObject);
            await FetchConfigurationDataAsync(MWEObject);
            //Compare that MWE is equal to maximum config
            result &= DeepCompareParameters(MWEObject, maximumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration", null);

            //Write Starting configuration
            CopyParameters(startConfig, MWEObject);
            // The restore write happens whether or not the checks passed; its read-back is not
            // compared, so it does not affect the result.
            MWEObject.ChangeState(Core.DEVICE_STATE.CONNECTED);
            await WriteConfigurationDataAsync(MWEObject);
            await FetchConfigurationDataAsync(MWEObject);

            if(result)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");
            }
            Reporter.Log(LOG_ENTRY_TYPE.INFO, "********************************* MWE Test finished *************************************", null);
            return result;
        }
    }
}
