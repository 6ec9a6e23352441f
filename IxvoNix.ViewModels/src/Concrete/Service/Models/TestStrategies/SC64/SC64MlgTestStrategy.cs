/*
 * Round-trip test of a device configuration: a minimum and then a maximum parameter set are
 * written to the device, read back and deep-compared with a snapshot taken just before each write.
 * Afterwards the parameters captured at the start are copied back and written, restoring the
 * device. The single SCObject is changed in place throughout, so each step depends on the one
 * before it. The returned value and the reported status are the AND of the two comparisons.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64
{
    public class SC64MlgTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {

            // A target of any other type throws before any parameter is touched.
            if (!(target is SC64ViewModel testTarget))
            {
                throw new ArgumentException("Test target is not of type SC16");
            }

            Reporter.Log(LOG_ENTRY_TYPE.INFO, "********************************* SC16 Test Start *************************************");

            SC64_MLG SCObject = testTarget.ConfObj as SC64_MLG;

            // The starting snapshot is kept apart from SCObject so the restore at the end can copy
            // it back; it is given the live object's connection.
            SC64_MLG startConfig = Cloner.DeepClone(SCObject);
            startConfig.ChangeConnection(SCObject.Connection);

            bool result = true;

            Reporter.Log(LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration");
            ConstructMinConfiguration(SCObject);

            Reporter.Log(LOG_ENTRY_TYPE.INFO, "Writing minimum configuration");
            // Cloned after construction but before the write, so it holds the expected values for
            // the comparison below.
            SC64_MLG minimumConfig = Cloner.DeepClone(SCObject);

            SCObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);

            await WriteConfigurationDataAsync(SCObject);
            await FetchConfigurationDataAsync(SCObject);

            // With &=, one failed comparison makes the whole result false, even if the later one
            // passes.
            result &= DeepCompareParameters(SCObject, minimumConfig);

            Reporter.Log(LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration");
            ConstructMaxConfiguration(SCObject);

            Reporter.Log(LOG_ENTRY_TYPE.INFO, "Writing maximum configuration");
            SC64_MLG maximumConfig = Cloner.DeepClone(SCObject);

            SCObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);

            await WriteConfigurationDataAsync(SCObject);
            await FetchConfigurationDataAsync(SCObject);

            result &= DeepCompareParameters(SCObject, maximumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration");
            // The restore write and fetch do not affect the result.
            CopyParameters(startConfig, SCObject);

            SCObject.ChangeState(DEVICE_STATE.CONNECTED);

            await WriteConfigurationDataAsync(SCObject);
            await FetchConfigurationDataAsync(SCObject);

            if (result)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SC16 Test finished *************************************");

            return result;

        }
    }
}
