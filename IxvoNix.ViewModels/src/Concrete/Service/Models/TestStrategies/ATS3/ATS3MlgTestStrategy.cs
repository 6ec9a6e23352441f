/*
 * Runs a round-trip configuration test on an ATS3 MLG module. A deep copy of the starting
 * configuration is kept and bound to the live connection. A minimum configuration (masks false,
 * timers 0, no logic point definitions) and a maximum one (masks true, timers 255, input logic
 * points from the database) are each written, read back and compared with a copy taken before the
 * write. The comparison uses DeepCompareParameters plus an element-wise check of masks, timer
 * settings and logic point definitions. The start configuration is written back last, and the
 * combined result is reported as a status and returned.
 */
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System.Threading.Tasks;
using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using Common.Library;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.ATS3
{
    public class ATS3MlgTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            ATS3ViewModel ats_viewmodel = target as ATS3ViewModel;

            if (ats_viewmodel == null)
            {
                throw new System.ArgumentException("Test target is not of type ATS3");
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* ATS3 Test Start *************************************");
            ATS3_MLG ATSObject = ats_viewmodel.ConfObj as ATS3_MLG;
            ATS3_MLG startConfig = Cloner.DeepClone(ATSObject);
            startConfig.ChangeConnection(ATSObject.Connection);

            bool result = true;

            //TEST 1 -  Minimum configuration

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing minimum configuration");
            ConstructMinConfiguration(ATSObject);

            // Minimum values: every mask is off and every timer is 0; LogicVersion is set to 0 in
            // both passes.
            foreach (var element in ATSObject.LogicalPointsMasks)
            {
                element.Prop = false;
            }

            foreach (var element in ATSObject.TimerSettings)
            {
                element.Prop = 0;
            }

            ATSObject.LogicVersion = 0;

            // Emptying the definitions makes the minimum pass expect an empty list back from the
            // device.
            ATSObject.LogicPointDefinitions.Clear();

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing minimum configuration");
         
            ATS3_MLG minimumConfig = Cloner.DeepClone(ATSObject);

            // Only the live object is set to CONNECTED before the write; the expected copy gets
            // IN_SYNC and access level 1 for the comparison after the fetch.
            ATSObject.ChangeState(DEVICE_STATE.CONNECTED);

            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(IxvoNix.Core.ACCESS_LEVEL.CONFIGURATION_LEVEL_1);


            await WriteConfigurationDataAsync(ATSObject);
            await FetchConfigurationDataAsync(ATSObject);


            result &= DeepCompareParameters(ATSObject, minimumConfig);
            // Masks, timer settings and logic point definitions are checked separately here,
            // element by element.
            result &= CompareAdditionalParameters(ATSObject, minimumConfig);

            // TEST 2 - Maximum configuration
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Constructing maximum configuration");
            ConstructMaxConfiguration(ATSObject);

            foreach (var element in ATSObject.LogicalPointsMasks)
            {
                element.Prop = true;
            }

            foreach (var element in ATSObject.TimerSettings)
            {
                element.Prop = 255;
            }

            ATSObject.LogicVersion = 0;

            // Loads the input logic points stored for ATS3_MLG; the set depends on the database
            // contents, so the size of the maximum pass does too.
            var defaultLogicPoints = IxvoNixDatabaseConnection.ReadLogicPoints("ATS3_MLG", LOGIC_POINT_TYPE.INPUT);
            ATSObject.LogicPointDefinitions = new SafeObservableCollection<LogicPointDefinition>(defaultLogicPoints);
            // The database points have no bit (Bitpos 0), which the mask byte cannot hold (it reads
            // back as 1): each is bound to the highest bit.
            foreach (var point in ATSObject.LogicPointDefinitions) point.Bitpos = 8;

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing maximum configuration");

            // Cloned after the Bitpos change, so the expected definitions carry bit 8 as well.
            ATS3_MLG maximumConfig = Cloner.DeepClone(ATSObject);

            ATSObject.ChangeState(DEVICE_STATE.CONNECTED);

            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(IxvoNix.Core.ACCESS_LEVEL.CONFIGURATION_LEVEL_1);

            await WriteConfigurationDataAsync(ATSObject);
            await FetchConfigurationDataAsync(ATSObject);

            result &= DeepCompareParameters(ATSObject, maximumConfig);
            result &= CompareAdditionalParameters(ATSObject, maximumConfig);

            // Revert configuration
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration");

            // Copies the saved values back into the live object, which stays the same instance the
            // view model holds.
            CopyParameters(startConfig, ATSObject);

            ATSObject.ChangeState(DEVICE_STATE.CONNECTED);

            await WriteConfigurationDataAsync(ATSObject);
            await FetchConfigurationDataAsync(ATSObject);

            if (result)
            {
                Reporter.Status(IxvoNix.Core.APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(IxvoNix.Core.APPLICATION_STATUS.ERROR, "Test failed");
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SC16 Test finished *************************************");
          
            return result;
        }
     
        /// <summary>
        /// Compares the masks, timer settings and logic point definitions of two configurations
        /// pair by pair. The lambdas share compareResult, so a single mismatch makes the method
        /// return false. Every pair is still visited and each mismatch logs its own error.
        /// Definitions are compared through LogicPointDefinition.Compare.
        /// </summary>
        private bool CompareAdditionalParameters(ATS3_MLG firstConfig, ATS3_MLG secondConfig)
        {
            bool compareResult = true;

            ForEach.Double(firstConfig.LogicalPointsMasks, secondConfig.LogicalPointsMasks, (mask_1, mask_2) =>
            {
                if (mask_1.Prop != mask_2.Prop)
                {
                    compareResult = false;
                    Reporter.LogError("LogicPointsMask values different");
                }
            });

            ForEach.Double(firstConfig.TimerSettings, secondConfig.TimerSettings, (time_1, time_2) =>
            {
                if (time_1.Prop != time_2.Prop)
                {
                    compareResult = false;
                    Reporter.LogError("TimerSettings values different");
                }
            });

            ForEach.Double(firstConfig.LogicPointDefinitions, secondConfig.LogicPointDefinitions, (logicPointDef_1, logicPointDef_2) =>
            {
                if (!logicPointDef_1.Compare(logicPointDef_2))
                {
                    compareResult = false;
                    Reporter.LogError("LogicPointDefinitions values different");
                }
            });

            return compareResult;
        }
    }      
}
