/*
 * Builds an unstarted task that reads a device's full configuration and labels through its fetcher
 * strategy. The object then translates the combined byte arrays into its model. Progress goes to
 * the supplied reporter. The state moves to NOT_IN_SYNC at the start. It ends IN_SYNC on success,
 * or ERROR on argument-range or null-reference failures. Cancellation is reported and rethrown
 * only when the token is cancelled. Other exception types fault the task.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.DataIO.IOTasks
{
    public class FetchConfigurationTask
    {
        public static Task Get(ConfigurationObject target, FetchStatusReporter fetchReporter, CancellationToken ct)
        {
            return new Task(() =>
            {
                try
                {
                    // Set before the cancellation check, so a task cancelled at this point leaves
                    // the object NOT_IN_SYNC.
                    target.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
                    ct.ThrowIfCancellationRequested();
                    Reporter.Status(target, Reporter.STATUS.BUSY, "Pobieranie konfiguracji: " + target.Name);
                    Reporter.Log(target, Reporter.TYPE.INFO, "Fetching targeted module configuration... " + target.Type.ToString());


                    // PreFetch and PostFetch run only when a service strategy is set. PostFetch is
                    // skipped if either fetch throws.
                    target.ServiceStrategy?.PreFetch(target, ct);
                    List<byte[]> cfg_arrays = target.FetcherStrategy.FetchAllConfiguration(target, ct, fetchReporter.Report);
                    List<byte[]> label_arrays = target.FetcherStrategy.FetchAllLabels(target, ct, fetchReporter.Report);
                    target.ServiceStrategy?.PostFetch(target, ct); 

                    // A null result is turned into NullReferenceException, so it goes through the
                    // same ERROR handling as other null failures.
                    if (cfg_arrays == null || label_arrays == null)
                    {
                        throw new NullReferenceException("Fetched config data or label data null");
                    }

                    // Only MLGBase targets also fetch device info, through their info strategy.
                    MLGBase combined = (target as MLGBase);
                    if(combined != null)
                    {
                        combined.InfoStrategy.Fetch(combined, ct);
                    }

                    // Configuration arrays come first, then labels. For example, 3 configuration
                    // arrays and 2 label arrays give a 5-element list with the labels at indexes 3
                    // and 4.
                    List<byte[]> data = cfg_arrays.Concat(label_arrays).ToList();
                    target.Translate(data); 

                    // Reached only if Translate returns without throwing.
                    target.ChangeState(DEVICE_STATE.IN_SYNC); 
                }
                catch (ArgumentOutOfRangeException ae)
                {
                    Reporter.Status(target, Reporter.STATUS.ERROR, "Błąd w czasie pobierania konfiguracji urządzenia " + target.Name);
                    Reporter.Log(target, Reporter.TYPE.ERROR, ae.Message);
                    target.ChangeState(DEVICE_STATE.ERROR);
                }
                catch (NullReferenceException ne)
                {
                    Reporter.Status(target, Reporter.STATUS.ERROR, "Błąd w czasie pobierania konfiguracji urządzenia " + target.Name);
                    Reporter.Log(target, Reporter.TYPE.ERROR, ne.Message);
                    target.ChangeState(DEVICE_STATE.ERROR);
                }
                catch (OperationCanceledException)
                {
                    Reporter.Status(target, Reporter.STATUS.ERROR, "Przerwano pobieranie konfiguracji");
                    Reporter.Log(target, Reporter.TYPE.ERROR, "Fetch operation cancelled");
                    // Rethrows only when the token is cancelled. Otherwise the task completes
                    // normally and the state stays NOT_IN_SYNC.
                    ct.ThrowIfCancellationRequested();
                } 
            }, ct);
        }
    } 
}
