/*
 * Runs the minimum, maximum and restore write-and-read-back cycle on an MAI module, with an extra
 * flag on every acoustic entry of every track. The flag is forced false for the minimum pass and
 * true for the maximum pass, and after each read-back every entry's flag is checked directly, in
 * addition to DeepCompareParameters. All checks are ANDed into the returned result, which also
 * sets the application status.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MAI;
using System;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules
{
   public class MAITestStrategy : TestStrategyBase
   {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            // Only an MAIViewModel is accepted; anything else throws before the module is touched.
            if (!(target is MAIViewModel vm))
            {
                throw new ArgumentException("Test target is not of type MAI");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MAI Test Start *************************************", null);
            MAI_Model MAIObject = vm.ConfObj as MAI_Model;
            MAI_Model startConfig = Cloner.DeepClone(MAIObject);
            bool result = true;

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration", null);

            ConstructMinConfiguration(MAIObject);

            // The flags are set after ConstructMinConfiguration and before the clone, so false
            // goes into both the live object and the minimum snapshot.
            foreach (var track in MAIObject.Tracks)
            {
                foreach (var sa in track.Acoustics)
                {
                    sa.Prop = false;
                }
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration", null);

            //Write Minimum configuration
            var minimumConfig = Cloner.DeepClone(MAIObject);
            // The live object goes back to CONNECTED for the write, while only the snapshot is
            // stamped IN_SYNC at configuration level 1 for the comparison.
            MAIObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            //WRITE & FETCH CONFIG
            await WriteConfigurationDataAsync(MAIObject);
            await FetchConfigurationDataAsync(MAIObject);
            //Compare that MAI is equal to minimum config
            result &= DeepCompareParameters(MAIObject, minimumConfig);

            foreach (var track in MAIObject.Tracks)
            {
                foreach (var sa in track.Acoustics)
                {
                    // With no tracks or no acoustic entries these checks add nothing, and the
                    // result is left as it was.
                    result &= sa.Prop == false;
                }
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration", null);

            //Construct max configuration in memory 
            ConstructMaxConfiguration(MAIObject);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration", null);

            //Write Maximum configuration
            var maximumConfig = Cloner.DeepClone(MAIObject);
            // Here the flags are set after maximumConfig was cloned, so true reaches only the live
            // object; the direct check after the fetch is what confirms it.
            foreach (var track in MAIObject.Tracks)
            {
                foreach (var sa in track.Acoustics)
                {
                    sa.Prop = true;
                }
            }
            MAIObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            await WriteConfigurationDataAsync(MAIObject);
            await FetchConfigurationDataAsync(MAIObject);

            //Compare that MAI is equal to maximum config
            result &= DeepCompareParameters(MAIObject, maximumConfig);

            //For checking all coefs are true
            foreach (var track in MAIObject.Tracks)
            {
                foreach (var sa in track.Acoustics)
                {
                    result &= sa.Prop == true;
                }
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration", null);
            //Write Starting configuration
            CopyParameters(startConfig, MAIObject);
            // The starting configuration is written back whatever the result, and this final
            // read-back is not compared.
            MAIObject.ChangeState(Core.DEVICE_STATE.CONNECTED);
            await WriteConfigurationDataAsync(MAIObject);
            await FetchConfigurationDataAsync(MAIObject);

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
