/*
 * Manages one device's event log through the parent's IManagesEvents observer. Every received
 * report is kept in _allReports, and only filtered ones go into Events, newest first. Filtering
 * and resetting rebuild Events from _allReports, and saving writes all of _allReports as CSV. The
 * controller also reads, writes and resets ten service counters over the device connection with
 * question and order frames, and reports each outcome through Reporter. Fetches, saves, counter
 * resets and the count read on toggling run on thread-pool tasks that are not awaited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Common.Library;
using IxvoNix.ViewModels.Interfaces;

using IxvoNix.Connect.Enums;
using IxvoNix.Connect;
using IxvoNix.Core;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.Core.DataIO.FileHandlers.CSV;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Filters;


namespace IxvoNix.ViewModels.Events.Controllers
{
	public class TALMERENEventsController : EventsController
	{
		private IManagesEvents 	_parentManager;  // variable to hold interface to source of events like CP214V and so on
		private MLGViewModel _parentViewModel; // variable to hold view model of current device
		/// <summary>
		/// Ten holders: ReadServiceCounters fills all of them from one response, and
		/// SaveServiceCounters spreads them over three write frames.
		/// </summary>
		private PrimitiveTypeBindingHelper<int>[] countersServiceValues;
		private int currentPortNumber;
		private bool isDeviceSingleProcessor;

		public PrimitiveTypeBindingHelper<int>[] CountersServiceValues
		{
			get => this.countersServiceValues;
			set => SetProperty(ref countersServiceValues, value);
		}

		public int CurrentPortNumber
		{
			get => this.currentPortNumber;
			set => SetProperty(ref currentPortNumber, value);
		}

		public bool IsDeviceSingleProcessor
		{
			get => isDeviceSingleProcessor;
			set => this.SetProperty(ref isDeviceSingleProcessor, value);
		}

		/// <summary>
		/// Holds every interpreted report regardless of Filter. Events holds only what passed, and
		/// filtering or resetting rebuilds Events from here.
		/// </summary>
		private List<EventReport> _allReports = new List<EventReport>();

		public TALMERENEventsController(MLGViewModel parent)
		{
			Filter = new TALMERENEventsFilter();
			_parentViewModel = parent;
			// The fetch, count and counter methods use _parentManager without a null check, so the
			// parent must implement IManagesEvents.
			_parentManager = parent as IManagesEvents;

			if (parent.ConfObj is MLGBase obj)
			{
				this.IsDeviceSingleProcessor = obj.IsSingleProcessor;
			}

			this.CountersServiceValues = Enumerable.Range(0, 10).Select(x => new PrimitiveTypeBindingHelper<int>()).ToArray();
		}

		/// <summary>
		/// All reports go to _allReports, but only those passing Filter are inserted at index 0, so
		/// within one batch the last passing report ends up on top.
		/// </summary>
		public override void AddEventsReports(IEnumerable<EventReport> reports)
		{
			IEnumerable<EventReport> reportsCopy = Interpreter?.Handle(reports) ?? reports;

			_allReports.AddRange(reportsCopy);

			foreach (var rep in Filter.Apply(reportsCopy))
			{
				this.Events.Insert(0, rep);
			}
		}

		/// <summary>
		/// Unlike AddEventsReports, this inserts into Events without applying Filter.
		/// </summary>
		private void AddEventReport(EventReport report)
		{
			if (report == null)
			{
				return;
			}

			EventReport reportCopy = Interpreter?.Handle(report) ?? report;

			_allReports.Add(reportCopy);
			this.Events.Insert(0, reportCopy);
		}


		protected override void ClearEventsCollection()
		{
			_allReports.Clear();
			this.Events.Clear();
		}

		protected override void FetchAllEvents()
		{
			if (_parentManager.EventsObserver.ConfObj.Connection is null)
			{
				return;
			}

			var cts = new CancellationTokenSource();

			System.Threading.Tasks.Task.Run(() =>
			{
				FetchAllEventsTask(cts.Token);
			});
		}

		private void FetchAllEventsTask(CancellationToken ct)
		{
			// Clearing both collections first makes a fetch replace earlier results instead of
			// appending to them.
			ClearEventsCollection();
			foreach (var report in _parentManager.EventsObserver.FetchAll(ct))
			{
				AddEventReport(report);
			}
		}

		protected override void FetchSpecifiedNumberOfEvents(int count)
		{
			if (_parentManager.EventsObserver.ConfObj.Connection is null)
			{
				return;
			}

			var cts = new CancellationTokenSource();

			System.Threading.Tasks.Task.Run(() =>
			{
				FetchNumberOfEventsTask(cts.Token, count);
			});
		}

		protected async System.Threading.Tasks.Task GetNumberOfAllEvents()
		{
			DeviceConnection connection = _parentManager.EventsObserver.ConfObj.Connection;

			if (connection is null)
			{
				return;
			}

			var cts = new CancellationTokenSource();

			// no data payload
			var frame = connection.CreateFrame(null, QUESTION_TYPE.LP_COUNTER);
			var buffer = await connection.ExchangeReadAsync(
				frame,
				REQUEST_TYPE.READ,
				cts.Token,
				numberOfTries: 3);

			// A failed exchange is replaced by 32 zero bytes, which reads as port 0 with zero
			// counts instead of throwing.
			buffer = buffer ?? new byte[32];

			int portNumber = buffer[27];

			// Byte 27 gives the port, whose 16-bit count sits at offset 2*port+7; e.g. port 3
			// reads bytes 13 and 14. The count is then clamped to 0..256.
			int tempCount = Translator.ToUInt16(buffer, 2 * portNumber + 1 + 6);
			NumberOfEventsOnPort = (ushort)MathUtils.LimitToRange(tempCount, 0, 256);

			// The total count is read from bytes 25-26 as Endianness.Small, while the per-port
			// count uses Translator's default byte order.
			NumberOfEvents = Translator.ToUInt16(buffer, 25, Endianness.Small);

			return;
		}

		private void FetchNumberOfEventsTask(CancellationToken ct, int count)
		{
			ClearEventsCollection();
			// Convert.ToUInt16 throws OverflowException for a count below 0 or above 65535, inside
			// the task that is not awaited.
			foreach (var report in _parentManager.EventsObserver.FetchNumberOf(ct, Convert.ToUInt16(count)))
			{
				AddEventReport(report);
			}
		}

		protected override void SaveEventsToFile()
		{
			// The dialog is seeded with the device's name. Cancelling it ends here, and otherwise
			// writing runs on a background task.
			if (FileDialogService.SaveEvents(_parentViewModel.ConfObj.Name,
				out string filePath) == false)
			{
				return;
			}

			System.Threading.Tasks.Task.Run(() => SaveEventsToFile(filePath));
		}

		/// <summary>
		/// Writes every received report, whatever the filter shows, to filePath as CSV.
		/// </summary>
		public System.Threading.Tasks.Task SaveEventsToFile(string filePath)
		{
			// Cast is lazy, so a stored report of another type throws during serialization inside
			// SaveAsync's try and is reported as a save failure.
			return SaveAsync(_allReports.Cast<TALMERENEventReport>(), filePath);
		}

		protected override void ToggleObservingEvents(bool targetState)
		{
			if (targetState)
			{
				_parentManager.EventsObserver.ToggleActive(true);
				// Turning observation on also starts a read of the per-port and total event
				// counts, which is not awaited.
				System.Threading.Tasks.Task.Run(GetNumberOfAllEvents);
			}
			else
			{
				_parentManager.EventsObserver.ToggleActive(false);
			}
		}

		protected override void ResetFilters()
		{
			Filter.SetDefaultValues();
			// After filter defaults are restored, Events shows every stored report with no filter
			// applied.
			this.Events.Reinitialize(_allReports);
		}

		protected override void FilterEvents()
		{
			this.Events.Reinitialize(Filter.Apply(_allReports));
		}

		private async System.Threading.Tasks.Task SaveAsync(IEnumerable<TALMERENEventReport> reports, string filePath)
		{
			try
			{
				string content = new CSVSerializer<TALMERENEventReport>().Serialize(reports);

				// Encoding.Default depends on the runtime: the system code page on .NET Framework
				// and UTF-8 on .NET Core.
				byte[] assembly = Encoding.Default.GetBytes(content);

				// FileMode.Create overwrites an existing file.
				using (var writer = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
				{
					await writer.WriteAsync(assembly, 0, assembly.Length);
					await writer.FlushAsync();
				}

				Reporter.Status(APPLICATION_STATUS.NORMAL,
					$"{UserMessages.EventsWrittenToFile} {filePath}");
			}
			catch (Exception ex)
			{
				Reporter.Status(APPLICATION_STATUS.ERROR,
					UserMessages.EventsWriteToFileFailed);
				Reporter.LogError("Failed to save events reports to file", ex);
			}
		}

		protected override void ResetEventCounter()
		{
			System.Threading.Tasks.Task.Run(ResetEventsCounterAsync);
		}

		private async System.Threading.Tasks.Task ResetEventsCounterAsync()
		{
			DeviceConnection connection = _parentManager.EventsObserver.ConfObj.Connection;
			ConfigurationObject device = _parentManager.EventsObserver.ConfObj;

			if (!await device.CanWrite())
			{
				Reporter.StatusError("Brak połączenia z urządzeniem");
				return;
			}

			var cts = new CancellationTokenSource();

			byte[] data = new byte[22];

			// The LP_ALL_WRITE order carries a 22-byte payload left at its default values. Success
			// means a reply passes TALMERENUtils.IsConfirmationFrame within three tries.
			var frame = device.Connection.CreateFrame(data, ORDER_TYPE.LP_ALL_WRITE);

			if (await device.Connection.ExchangeWriteAsync(frame, TALMERENUtils.IsConfirmationFrame, cts.Token,
				numberOfTries: 3))
			{
				Reporter.Status(APPLICATION_STATUS.NORMAL,
					UserMessages.ResetCounterSuccessfull);
			}
			else
			{
				Reporter.Status(APPLICATION_STATUS.ERROR,
					UserMessages.ResetCounterFailed);
			}
		}

		protected override async System.Threading.Tasks.Task SaveServiceCounters()
		{
			ConfigurationObject device = _parentManager.EventsObserver.ConfObj;

			if (!await device.CanWrite())
			{
				Reporter.StatusError("Brak połączenia z urządzeniem");
				return;
			}

			DeviceConnection connection = _parentManager.EventsObserver.ConfObj.Connection;
			var cts = new CancellationTokenSource();


			byte[] data1 = new byte[22];

			// Counters 0-7 go big-endian into data1 at offsets 1, 3, ..., 15. Convert.ToUInt16
			// throws for values outside 0..65535 before any frame is sent.
			for (int i = 0; i < this.CountersServiceValues.Length - 2; i++)
			{
				Translator.InsertUInt16(
					Convert.ToUInt16(this.CountersServiceValues[i].Prop),
					data1,
					1 + 2 * i,
					Endianness.Big);
			}

			var frame = connection.CreateFrame(data1, ORDER_TYPE.LP_1_WRITE);

			byte[] data2 = new byte[22];

			// Counter 8 goes to offset 3 of data2, and counter 9 to offset 5 of data3.
			Translator.InsertUInt16(
				Convert.ToUInt16(this.CountersServiceValues[this.CountersServiceValues.Length - 2].Prop),
					data2,
					3,
					Endianness.Big);

			var frame2 = connection.CreateFrame(data2, ORDER_TYPE.LP_2_WRITE);

			byte[] data3 = new byte[22];

			Translator.InsertUInt16(
				Convert.ToUInt16(this.CountersServiceValues[this.CountersServiceValues.Length - 1].Prop),
					data3,
					5,
					Endianness.Big);

			var frame3 = connection.CreateFrame(data3, ORDER_TYPE.LP_3_WRITE);

			bool success = true;

			// All three frames are sent even after one fails. success stays true only if every
			// exchange is confirmed.
			foreach (var framePkt in new[] { frame, frame2, frame3 })
			{
				bool oldVal = success;

				bool unregular = await connection.ExchangeWriteAsync(
					framePkt,
					TALMERENUtils.IsConfirmationFrame,
					cts.Token,
					3
				);

				success = oldVal && unregular;
			}

			if (success)
			{
				Reporter.Status(APPLICATION_STATUS.NORMAL,
					UserMessages.EventsCountersWriteSuccessfull);
			}
			else
			{
				Reporter.StatusError(UserMessages.EventsCountersWriteFailed);
			}
		}


		protected override async System.Threading.Tasks.Task ReadServiceCounters()
		{
			ConfigurationObject device = _parentManager.EventsObserver.ConfObj;

			if (!await device.CanFetch())
			{
				Reporter.StatusError("Brak połączenia z urządzeniem");
				return;
			}


			DeviceConnection connection = _parentManager.EventsObserver.ConfObj.Connection;
			var cts = new CancellationTokenSource();


			// no data payload
			var frame = connection.CreateFrame(null, QUESTION_TYPE.LP_COUNTER);
			var buffer = await connection.ExchangeReadAsync(
				frame,
				REQUEST_TYPE.READ,
				cts.Token,
				numberOfTries: 3);


			if (buffer != null)
			{
				// Byte 27 gives the current port, as in GetNumberOfAllEvents.
				byte? tempPort = buffer?[27];
				CurrentPortNumber = tempPort ?? -1;

				// Counter i is read from offset 7+2*i with the default byte order, so the ten
				// counters span bytes 7-26. The last one uses bytes 25-26, which
				// GetNumberOfAllEvents reads as the total count.
				for (int i = 0; i < this.CountersServiceValues.Length; i++)
				{
					this.CountersServiceValues[i].Prop = Translator.ToUInt16(
						buffer, 7 + 2 * i
					);
				}

				Reporter.Status(APPLICATION_STATUS.NORMAL,
					UserMessages.EventsCountersRefreshSuccessfull);
			}
			else
			{
				Reporter.StatusError(UserMessages.EventsCountersRefreshFailed);
			}
		}
    }

}
