/*
 * Tests the ZSZ module itself by writing its minimum configuration, fetching it back and comparing
 * it with a clone taken before the write. It then does the same with the maximum configuration and
 * finally restores the values captured at the start. The result is true only when both comparisons
 * match; the restore round trip is not checked.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using System;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ZSZ
{
    public class ZSZMlgTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            ZSZViewModel ZSZViewModel = target as ZSZViewModel;
            if (ZSZViewModel == null)
            {
                throw new ArgumentException("Test target is not of type ZSZ");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* ZSZ Test Start *************************************");

            var ZSZObject = ZSZViewModel.ConfObj as Core.ConcreteModels.MLG.ZSZ.ZSZ_MLG;
            // The snapshot is taken before any value changes and is given the live object's
            // connection.
            var startConfig = ZSZObject.DeepClone();
            startConfig.ChangeConnection(ZSZObject.Connection);
            bool result = true;

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration");
            ConstructMinConfiguration(ZSZObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration");
            // The clone is taken right after the minimum values are set, so it holds exactly the
            // values that get written.
            var minimumConfig = ZSZObject.DeepClone();

            // The live object is marked CONNECTED for the write, while the reference clone is set
            // to IN_SYNC with SERVICE access and is never written.
            ZSZObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.SERVICE);
            await WriteConfigurationDataAsync(ZSZObject);
            await FetchConfigurationDataAsync(ZSZObject);

            // The fetched live object goes first and the expected clone second, matching the
            // Fetched and Set labels in the comparison log.
            result &= DeepCompareParameters(ZSZObject, minimumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration");
            // The maximum pass starts from the values just fetched, so any property without a
            // Parameter attribute keeps what the device returned.
            ConstructMaxConfiguration(ZSZObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration");
            var maximumConfig = ZSZObject.DeepClone();

            ZSZObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.SERVICE);
            await WriteConfigurationDataAsync(ZSZObject);
            await FetchConfigurationDataAsync(ZSZObject);

            result &= DeepCompareParameters(ZSZObject, maximumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration");
            // Only Parameter values, reached through lists and Parameterizable properties, move
            // from the snapshot onto the live object before the final write.
            CopyParameters(startConfig, ZSZObject);
            ZSZObject.ChangeState(DEVICE_STATE.CONNECTED);
            await WriteConfigurationDataAsync(ZSZObject);
            await FetchConfigurationDataAsync(ZSZObject);

            if (result)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");
            }
            Reporter.Log(LOG_ENTRY_TYPE.INFO, "********************************* SC16 Test finished *************************************");


            return result;
        }
    }
}
