/*
 * Runs the standard configuration round trip on an MPW module. The starting values are
 * deep-cloned, then a minimum configuration is built, written, fetched and compared with its
 * snapshot, and the same is done for a maximum configuration. Finally the starting values are
 * copied back and written. Both comparisons are ANDed into the result, which picks the application
 * status and is returned.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MPW;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MPW;
using System;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules
{
    public class MPWTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            // Only an MPWViewModel is accepted; anything else throws before the module is touched.
            if (!(target is MPWViewModel vm))
            {
                throw new ArgumentException("Test target is not of type MWE");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MWE Test Start *************************************", null);
            MPW_Model MPWObject = vm.ConfObj as MPW_Model;
            // Taken before ConstructMinConfiguration changes anything, so the restore at the end
            // has the original values.
            MPW_Model startConfig = Cloner.DeepClone(MPWObject);
            bool result = true;

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration", null);

            //Construct Min configuration in memory
            ConstructMinConfiguration(MPWObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration", null);

            //Write Minimum configuration
            var minimumConfig = Cloner.DeepClone(MPWObject);
            // The snapshot is cloned before the state changes, so only it is stamped IN_SYNC at
            // configuration level 1, while the live object goes to CONNECTED for the write.
            MPWObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            //WRITE CONFIG
            await WriteConfigurationDataAsync(MPWObject);
            // After this fetch the object holds what the device returned, and that is what
            // DeepCompareParameters checks against the snapshot.
            await FetchConfigurationDataAsync(MPWObject);
            //Compare that MPW is equal to minimum config
            result &= DeepCompareParameters(MPWObject, minimumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration", null);

            //Construct max configuration in memory 
            ConstructMaxConfiguration(MPWObject); 

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration", null);

            //Write Maximum configuration
            var maximumConfig = Cloner.DeepClone(MPWObject);
            // Same state preparation as in the minimum pass; the maximum is built on top of the
            // minimum values that were read back.
            MPWObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            //WRITE & FETCH CONFIG
            await WriteConfigurationDataAsync(MPWObject);
            await FetchConfigurationDataAsync(MPWObject);
            //Compare that MPW is equal to maximum config
            result &= DeepCompareParameters(MPWObject, maximumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration", null);

            //Write Starting configuration
            CopyParameters(startConfig, MPWObject);
            // The restore runs whatever the result, and its read-back is not compared.
            MPWObject.ChangeState(Core.DEVICE_STATE.CONNECTED);
            await WriteConfigurationDataAsync(MPWObject);
            await FetchConfigurationDataAsync(MPWObject);

            if(result)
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
