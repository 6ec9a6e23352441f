/*
 * Reads the calendar from an ARNT device and loads it into the model. The read is wrapped in the
 * service strategy's PreFetch and PostFetch hooks, and the device state moves from NOT_IN_SYNC to
 * IN_SYNC.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarTasks
{
	public static class FetchCalendarTask
	{
		public static async Task Run(ConfigurationObject target, CancellationToken ct)
		{
			try
			{
				// A target that is not ARNT throws here, is caught by the general handler below
				// and leaves the device in ERROR.
				if (!(target is ARNT_MLG confObj))
				{
					throw new NotSupportedException("Calendar can be fetched only from ARNT device");
				}
				target.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
				ct.ThrowIfCancellationRequested();
				Reporter.Status(APPLICATION_STATUS.BUSY, "Pobieranie kalendarza...");
				Reporter.Log(LOG_ENTRY_TYPE.INFO, "Fetching targeted module configuration... " + target.Type);
				target.ServiceStrategy?.PreFetch(target, ct);
				var obj = await confObj.CalendarStrategy.ReadCalendar(ct);
				confObj.CalendarStrategy.Translate(obj);
				target.ServiceStrategy?.PostFetch(target, ct);
				Reporter.Status(APPLICATION_STATUS.NORMAL, "Kalendarz pobrany");
				target.ChangeState(DEVICE_STATE.IN_SYNC);
			}
			catch (OperationCanceledException)
			{
				// A cancellation leaves the state at NOT_IN_SYNC, not ERROR.
				Reporter.StatusError("Pobieranie konfiguracji kalendarza zostało przerwane");
				Reporter.LogError("Fetch calendar operation has been cancelled");
			}
			catch (Exception ex)
			{
				Reporter.StatusError("Pobieranie konfiguracji kalendarza nie powiodło się");
				Reporter.LogError("Error occured in FetchCalendarTask ", ex);
				target.ChangeState(DEVICE_STATE.ERROR);
			}
		}
	}
}
