/*
 * Runs a round-trip write test on an SC16 MLG view model: it writes a minimum and then a maximum
 * configuration, fetches each back and compares it with a clone made before the write, then
 * restores the starting configuration. The two IsCloneEnabled flags are set in opposite ways for
 * the two steps, so both values are written and checked. The application status is set and the
 * combined result returned.
 */
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.ViewModels.Concrete.Modules.MLC;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Threading.Tasks;
using Common.Library;
namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies
{
    public class SC64MlgTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(Base.ModuleBaseViewModel target)
        {

            if (!(target is SC16ViewModel moduleViewModel)) throw new ArgumentException("Test target is not of type SC16");
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SC16 Test Start *************************************");

            var startConfigObject = moduleViewModel.ConfObj as SC16_MLG;

            // Clone of the object as found, taken before any change.
            var initialObjectClone = startConfigObject.DeepClone();
            // The snapshot is given the live object's connection as well.
            initialObjectClone.ChangeConnection(startConfigObject.Connection);
            bool testSuccessful = true;

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration");
            ConstructMinConfiguration(startConfigObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration");

            // COPY TO
            startConfigObject.IsCloneEnabled[0].Prop = true;
            // These flags are set before cloning MinConfig so the expected copy carries the same
            // values.
            startConfigObject.IsCloneEnabled[1].Prop = false;
            var MinConfig = startConfigObject.DeepClone();
            // Both steps follow the same pattern: the live object goes to CONNECTED before
            // writing, and the expected copy is marked IN_SYNC with PRODUCENT access for the
            // comparison after fetching.
            startConfigObject.ChangeState(DEVICE_STATE.CONNECTED);
            MinConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            MinConfig.ChangeAccessLevel(ACCESS_LEVEL.PRODUCENT);


            //3.a.Write minimum configuration to the device
            await WriteConfigurationDataAsync(startConfigObject);
            await FetchConfigurationDataAsync(startConfigObject);
            //3.b.Check if the downloaded configuration is the same with minimm configuration
            testSuccessful &= DeepCompareParameters(startConfigObject, MinConfig);

            //4.a.Configure configuration parameters of the device to their maximum allowed values
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration");
            ConstructMaxConfiguration(startConfigObject);


            //5. Send the configuration to the device
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration");

            //COPY
            startConfigObject.IsCloneEnabled[0].Prop = false;
            // This is reversed from the minimum step: the first flag is off and the second is on.
            startConfigObject.IsCloneEnabled[1].Prop = true;
            var MaxConfig = startConfigObject.DeepClone();
            startConfigObject.ChangeState(DEVICE_STATE.CONNECTED);
            MaxConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            MaxConfig.ChangeAccessLevel(ACCESS_LEVEL.PRODUCENT);

            await WriteConfigurationDataAsync(startConfigObject);
            await FetchConfigurationDataAsync(startConfigObject);

            // The &= operator keeps any earlier failure.
            testSuccessful &= DeepCompareParameters(startConfigObject, MaxConfig);

            //4. Configure configuration parameters of the device to their initial values
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration");
            // Parameters come back from the snapshot taken before the minimum step.
            CopyParameters(initialObjectClone, startConfigObject);

            //5. Write the configuration to the device
            startConfigObject.ChangeState(DEVICE_STATE.CONNECTED);

            await WriteConfigurationDataAsync(startConfigObject);

            await FetchConfigurationDataAsync(startConfigObject);


            // The status is set here whether or not the caller uses the returned value.
            if (testSuccessful)
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            else
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");



            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SC16 Test finished *************************************");
            return testSuccessful;
        }

    }
}
