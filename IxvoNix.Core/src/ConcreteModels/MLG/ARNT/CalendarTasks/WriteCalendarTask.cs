/*
 * Writes the ARNT calendar to a device. Run translates the model into pages, keeps only the pages
 * that differ from the device's basis copy, and adds page 42 carrying the calendar type. It sends
 * them on a worker thread between the service strategy's PreWrite and PostWrite hooks. A false
 * result from WriteCalendar means an unconfirmed write and sets ERROR.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarReadStrategies;
using IxvoNix.Core.DataIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarTasks
{
	public static class WriteCalendarTask
	{
		public static async Task Run(ConfigurationObject target, CancellationToken ct)
		{
			try
			{
				if (!(target is ARNT_MLG confObj))
				{
					throw new NotSupportedException("Calendar can be written only to ARNT device");
				}
				target.ChangeState(DEVICE_STATE.NOT_IN_SYNC);
				ct.ThrowIfCancellationRequested();
				Reporter.Status(APPLICATION_STATUS.BUSY, "Zapisywanie kalendarza...");
				Reporter.Log(LOG_ENTRY_TYPE.INFO, "Writing calendar configuration... " + target.Type);
				if (target.ServiceStrategy != null)
				{
					await target.ServiceStrategy.PreWrite(target, ct);
				}
				int calendarStartPage = CalendarDataStrategy.CALENDAR_START_PAGE;
				List<byte[]> output = confObj.CalendarStrategy.Translate();
				// ToList runs the lazy comparison now, so a basis that is too short fails here and
				// goes to the general catch.
				List<PageInfo> pageInfos = CalculateTranslationCalendar(output, target.Basis, calendarStartPage).With(CalculateConfigurationCalendar(target.Basis, confObj.Calendar.CalendarType)).ToList();
				if (await Task.Run(() => confObj.CalendarStrategy.WriteCalendar(pageInfos, ct)))
				{
					Reporter.Status(APPLICATION_STATUS.NORMAL, "Kalendarz zapisany");
					target.ChangeState(DEVICE_STATE.IN_SYNC);
				}
				else
				{
					Reporter.StatusError("Zapisywanie konfiguracji kalendarza nie powiodło się");
					Reporter.LogError("At least one write order have not received confirmation");
					target.ChangeState(DEVICE_STATE.ERROR);
				}
				// PostWrite runs after both confirmed and unconfirmed writes, but not after an
				// exception or a cancellation.
				if (target.ServiceStrategy != null)
				{
					await target.ServiceStrategy.PostWrite(target, ct);
				}
			}
			catch (OperationCanceledException)
			{
				Reporter.StatusError("Zapisywanie konfiguracji kalendarza zostało przerwane");
				Reporter.LogError("Write operation has been cancelled cancelled");
			}
			catch (Exception ex)
			{
				Reporter.StatusError("Zapisywanie konfiguracji kalendarza nie powiodło się");
				Reporter.LogError("Error occured in WriteCalendarTask", ex);
				target.ChangeState(DEVICE_STATE.ERROR);
			}
		}

		internal static IEnumerable<PageInfo> CalculateTranslationCalendar(List<byte[]> output, List<byte[]> basis, int startIndex)
		{
			int index = 0;
			while (index < output.Count)
			{
				// Byte 0 of each page is skipped. Example: if page 0 differs at byte 3 and page 1
				// matches from byte 1 on, only PageInfo(startIndex, output[0]) is yielded. basis
				// needs at least startIndex + output.Count pages.
				for (int i = 1; i < output[index].Length; i++)
				{
					if (output[index][i] != basis[index + startIndex][i])
					{
						yield return new PageInfo(index + startIndex, output[index]);
						break;
					}
				}
				int num = index;
				index = num + 1;
			}
		}

		internal static PageInfo CalculateConfigurationCalendar(List<byte[]> basis, CalendarEnums.CALENDAR_TYPE type)
		{
			// Cloning leaves the stored basis page unchanged; Convert.ToByte throws
			// OverflowException for a type value above 255.
			byte[] array = basis[42].DeepClone();
			array[6] = Convert.ToByte(type);
			return new PageInfo(42, array);
		}
	}
}
