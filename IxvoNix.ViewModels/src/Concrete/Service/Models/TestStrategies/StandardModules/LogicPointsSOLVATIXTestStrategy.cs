/*
 * Saves the starting configuration, then combines the minimum configuration with a fixed set of
 * logical point duplications. That configuration is written, fetched back and compared both
 * through DeepCompareParameters and point by point. The maximum configuration is then written and
 * compared, and the saved configuration is written back. Every check is ANDed into one result that
 * sets the application status and is returned.
 */
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules
{
    /// <summary>
    /// Test strategy for an SOLVATIX module that also fills every track with eight logical point
    /// duplications before the min/max write and read-back round trips.
    /// </summary>
    public class LogicPointsSOLVATIXTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            // Any other view model type throws before logging starts or the module is changed.
            if (!(target is SOLVATIXViewModel vm))
            {
                throw new ArgumentException("Test target is not of type SOLVATIX");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SOLVATIX Test Start *************************************", null);
            SOLVATIX_Model SOLVATIXObject = vm.ConfObj as SOLVATIX_Model;
            SOLVATIX_Model startConfig = Cloner.DeepClone(SOLVATIXObject);
            bool result = true;
            // Test logical points
            ConstructMinConfiguration(SOLVATIXObject);

            //Construct max logical points
            byte i = 0;
            // The counter and the toggle run across all tracks and do not restart per track. Track
            // 0 gets numbers 0 to 7 and track 1 gets 8 to 15. Because the counter is a byte, the
            // numbers wrap back to 0 after 32 tracks.
            bool isNegated = false;
            foreach (var SOLVATIXTrack in SOLVATIXObject.Tracks)
            {
                List<Core.ConcreteModels.LogicalPointDuplication> logicalPoints = new List<Core.ConcreteModels.LogicalPointDuplication>();
                for (int j = 0; j < 8; j++)
                {
                    // The assignment flips isNegated and stores the new value. Eight flips per
                    // track leave the toggle false again, so every track's points run negated
                    // true, false, true and so on, starting with true.
                    logicalPoints.Add(new Core.ConcreteModels.LogicalPointDuplication() { Number = i++, IsNegation = isNegated = !isNegated });
                }
                SOLVATIXTrack.LogicalPointDuplications = new SafeObservableCollection<Core.ConcreteModels.LogicalPointDuplication>(logicalPoints);
            }

            //Write logical points
            var minimumConfig = Cloner.DeepClone(SOLVATIXObject);
            // The snapshot is cloned after the points were added, so the minimum expectation
            // includes all eight points on every track.
            SOLVATIXObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            //WRITE CONFIG
            await WriteConfigurationDataAsync(SOLVATIXObject);
            await FetchConfigurationDataAsync(SOLVATIXObject);
            result &= DeepCompareParameters(SOLVATIXObject, minimumConfig);
            i = 0;
            isNegated = false;
            bool logicPointsCompareResult = true;
            // Walks the live and expected tracks together. Once the flag turns false it stays
            // false, so every later track skips its point comparison.
            ForEach.Double(SOLVATIXObject.Tracks, minimumConfig.Tracks, (track_1, track_2) =>
            {
                // Compares the two collection sizes, so logicPointsCompareResult only stays
                // true when both tracks hold the same number of points.
                logicPointsCompareResult &= track_1.LogicalPointDuplications.Count == track_2.LogicalPointDuplications.Count;
                if (logicPointsCompareResult)
                {
                    ForEach.Double(track_1.LogicalPointDuplications, track_2.LogicalPointDuplications, (logicDupl_1, logicDupl_2) =>
                    {
                        logicPointsCompareResult &= logicDupl_1.Number == logicDupl_2.Number;
                        logicPointsCompareResult &= logicDupl_1.IsNegation == logicDupl_2.IsNegation;
                    });
                }
            });

            // The per-point check above counts towards the pass/fail outcome.
            result &= logicPointsCompareResult;
            // The maximum phase starts from the object as read back after the minimum write, so
            // any value ConstructMaxConfiguration does not set is carried into the maximum
            // snapshot.
            ConstructMaxConfiguration(SOLVATIXObject);
            //Write Maximum configuration
            var maximumConfig = Cloner.DeepClone(SOLVATIXObject);
            SOLVATIXObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.CONFIGURATION_LEVEL_1);
            await WriteConfigurationDataAsync(SOLVATIXObject);
            await FetchConfigurationDataAsync(SOLVATIXObject);

            //Compare that SOLVATIX is equal to maximum config
            result &= DeepCompareParameters(SOLVATIXObject, maximumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration", null);
            //Write Starting configuration
            CopyParameters(startConfig, SOLVATIXObject);
            // The restore is written whatever the result, and its read-back is not compared.
            SOLVATIXObject.ChangeState(Core.DEVICE_STATE.CONNECTED);
            await WriteConfigurationDataAsync(SOLVATIXObject);
            await FetchConfigurationDataAsync(SOLVATIXObject);
            if (result)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");
            }
            // The banner text says MWE although this strategy tests SOLVATIX.
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MWE Test finished *************************************", null);
            return result;
        }
    }
}
