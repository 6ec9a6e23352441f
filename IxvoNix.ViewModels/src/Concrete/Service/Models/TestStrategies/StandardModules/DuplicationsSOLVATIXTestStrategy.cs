/*
 * Runs a write-and-read-back test on an SOLVATIX module whose parent is an SC16 or SC64 view
 * model. The module's values are set to the minimums from their Parameter attributes. Each track
 * then gets one signal duplication per track of the first MWE model under the same parent. The
 * configuration is written, fetched again and compared with a clone taken before the write. The
 * same round trip runs with maximum values, then the starting values are copied back and written.
 */
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Concrete.Modules.SOLVATIX;
using IxvoNix.ViewModels.Concrete.Service.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.IOTasks;
using IxvoNix.ViewModels.Base;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.StandardModules
{
    /// <summary>
    /// Tests an SOLVATIX module under an SC16 or SC64 parent, where each track also carries signal
    /// duplications taken from the sibling MWE module's tracks.
    /// </summary>
    public class DuplicationsSOLVATIXTestStrategy : TestStrategyBase
    {
        public override async Task<bool> RunTestAsync(ModuleBaseViewModel target)
        {
            SOLVATIXViewModel SOLVATIXViewModel = target as SOLVATIXViewModel;
            if (SOLVATIXViewModel == null)
            {
                throw new ArgumentException("Test target is not of type SOLVATIX");
            }

            if (!(target.Parent is SC16ViewModel)
                && !(target.Parent is SC64ViewModel))
            {
                throw new ArgumentException("Test target does not use signal duplication");
            }
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* SOLVATIX Test Start *************************************");
            var SOLVATIXObject = SOLVATIXViewModel.ConfObj as Core.ConcreteModels.SOLVATIX.SOLVATIX_Model;
            // This snapshot is taken before ConstructMinConfiguration overwrites the live object,
            // so it holds the values to restore at the end.
            var startConfig = SOLVATIXObject.DeepClone();
            bool result = true;

            ConstructMinConfiguration(SOLVATIXObject);

            foreach (var track in SOLVATIXObject.Tracks)
            {
                track.TrackSignalDuplications.Clear();
                // The MWE lookup runs once per SOLVATIX track and throws if the parent has no MWE
                // model; with no SOLVATIX tracks it never runs. With three MWE tracks, every
                // SOLVATIX track ends up with three duplications in MWE track order.
                foreach (var mweTrack in (target.Parent.ConfObj.FindChildrenOfType<Core.ConcreteModels.MWE.MWE_Model>().FirstOrDefault() ?? throw new Exception("Could not find MWE")).GetTracks())
                {
                    track.TrackSignalDuplications.Add(Core.ConcreteModels.TrackDuplication.CreateFromTrack(mweTrack));
                }
            }
            // The clone is taken after the duplications are added, so the expected values include
            // them. It is never written and serves only as the reference for the read-back.
            var minimumConfig = SOLVATIXObject.DeepClone();

            // The live object is marked CONNECTED for the write, while the reference clone is set
            // to IN_SYNC with SERVICE access; the ZSZ strategy prepares its objects the same way.
            SOLVATIXObject.ChangeState(DEVICE_STATE.CONNECTED);
            minimumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            minimumConfig.ChangeAccessLevel(ACCESS_LEVEL.SERVICE);
            await WriteConfigurationDataAsync(SOLVATIXObject);
            await FetchConfigurationDataAsync(SOLVATIXObject);

            result &= DeepCompareParameters(SOLVATIXObject, minimumConfig);

            // Tracks are paired by index between the fetched object and the reference, and each
            // duplication is judged only by its Address.
            for (int i = 0; i < SOLVATIXObject.Tracks.Count; i++)
            {
                if (SOLVATIXObject.Tracks[i].TrackSignalDuplications.Count != minimumConfig.Tracks[i].TrackSignalDuplications.Count)
                {
                    Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, "Track duplications count different");
                    result = false;
                }

                // The loop runs over the smaller of the fetched and expected counts, after any
                // count mismatch has been logged.
                for (int j = 0; j < Math.Min(SOLVATIXObject.Tracks[i].TrackSignalDuplications.Count, minimumConfig.Tracks[i].TrackSignalDuplications.Count); j++)
                {
                    if (SOLVATIXObject.Tracks[i].TrackSignalDuplications[j].Address != minimumConfig.Tracks[i].TrackSignalDuplications[j].Address)
                    {
                        Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, "Track duplications addresses different");
                        result = false;
                    }
                }
            }

            // This pass starts from the fetched object, so the tracks keep their duplications. No
            // separate duplication loop follows; only DeepCompareParameters judges this pass.
            ConstructMaxConfiguration(SOLVATIXObject);            

            var maximumConfig = SOLVATIXObject.DeepClone();

            SOLVATIXObject.ChangeState(DEVICE_STATE.CONNECTED);
            maximumConfig.ChangeState(DEVICE_STATE.IN_SYNC);
            maximumConfig.ChangeAccessLevel(ACCESS_LEVEL.SERVICE);
            await WriteConfigurationDataAsync(SOLVATIXObject);
            await FetchConfigurationDataAsync(SOLVATIXObject);

            result &= DeepCompareParameters(SOLVATIXObject, maximumConfig);

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Writing starting configuration");
            // startConfig has no connection attached, but CopyParameters moves only values onto
            // the live, connected SOLVATIXObject.
            CopyParameters(startConfig, SOLVATIXObject);
            SOLVATIXObject.ChangeState(DEVICE_STATE.CONNECTED);
            // This restore round trip is not compared, so it never changes result, but an
            // exception from the write or fetch still propagates.
            await WriteConfigurationDataAsync(SOLVATIXObject);
            await FetchConfigurationDataAsync(SOLVATIXObject);

            // result is the AND of every check. A matching minimum pass, one differing duplication
            // address and a matching maximum pass give false.
            if (result)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, "Test successfull");
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, "Test failed");
            }

            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "********************************* MWE Test finished *************************************");


            return result;
        }
    }
}
