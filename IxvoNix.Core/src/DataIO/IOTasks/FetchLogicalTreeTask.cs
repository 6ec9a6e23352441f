/*
 * Builds an unstarted task that finds the database device whose ID matches the connection's
 * resolved ID. That device's tree fetcher strategy builds the logical tree over the connection.
 * The task then fetches info for the resulting device and returns it. A failed lookup is reported
 * and yields null. Cancellation is reported and either rethrows or yields null. Other exceptions
 * are reported and rethrown, which faults the task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Connect;

using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels;

namespace IxvoNix.Core.DataIO.IOTasks
{
    public class FetchLogicalTreeTask
    {
        public static Task<MLGBase> Get(DeviceConnection connection, CancellationToken ct)
        {
            return new Task<MLGBase> (
                function: delegate
                   {
                       try
                       {
                           MLGBase target = ConfigurationObjectDatabase.instance.Devices.Find(x => x.ID == connection.ResolvedID);
                           // This path returns null instead of faulting, so callers must check the
                           // result.
                           if (target == null || connection == null)
                           {
                               Reporter.Status(connection, Reporter.STATUS.ERROR, "Błąd wewnętrzny aplikacji");
                               Reporter.Status(connection, Reporter.STATUS.ERROR, target?.GetType() + ": could not find device or it's fetcher strategy.");
                               return null;
                           }

                           // The database entry only supplies the strategy. The object the
                           // strategy returns is the one whose info is fetched and which the task
                           // returns.
                           MLGBase device = target.TreeFetcherStrategy.FetchLogicalTree(connection: connection, ct: ct, reportFunction: Reporter.Status);
                           device.InfoStrategy.Fetch(device, ct); 
                           return device;
                        }
                       catch (ArgumentNullException ae)
                       {
                           Reporter.Status(connection, Reporter.STATUS.ERROR, "Nie znaleziono urządzenia o podanym ID: " + connection.ResolvedID);
                           Reporter.Log(connection, Reporter.TYPE.ERROR, ae.Message);
                           // Caught before the general handler because it is more specific. The
                           // bare throw keeps the original stack trace.
                           throw;
                       }
                       catch (OperationCanceledException)
                       {
                           Reporter.Status(connection, Reporter.STATUS.ERROR, "Przerwano pobieranie konfiguracji");
                           Reporter.Log(connection, Reporter.TYPE.ERROR, "Fetch operation cancelled");
                           // Returns null only when the cancellation came from elsewhere; a
                           // cancelled token throws here and the task ends Canceled.
                           ct.ThrowIfCancellationRequested();
                           return null;
                       }
                       catch (Exception e)
                       {
                           Reporter.Status(connection, Reporter.STATUS.ERROR, "Błąd w czasie pobierania drzewa logicznego urządzenia");
                           Reporter.Log(connection, Reporter.TYPE.ERROR, e.Message);
                           throw;
                       }
                   }, 
                cancellationToken: ct);
        } 
    } 
}
