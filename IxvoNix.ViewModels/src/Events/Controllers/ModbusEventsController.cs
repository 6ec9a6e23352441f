/*
 * Drives the event list of a Modbus device view model. Reports arrive live through
 * AddEventsReports or in bulk from the parent's events observer, pass through the optional
 * interpreter, and are kept unfiltered in _allReports while only the filtered ones appear in
 * Events. Fetching, filtering and resetting rebuild Events either from _allReports or from a fresh
 * fetch, and saving to CSV also reads _allReports. Service counters come from reading each
 * function sector's write and read indexes over the device connection, and fetches and file writes
 * run on the thread pool.
 */
using Common.Library;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.Data;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.FileHandlers.CSV;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Filters;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Observers;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Events.Controllers
{
    public class ModbusEventsController : EventsController
    {
        /// <summary>
        /// Initial value of NumberOfEventsOnPort.
        /// </summary>
        private const int EVENTS_TO_FETCH_DEFAULT = 36;
        /// <summary>
        /// Capacity of the collection this controller uses instead of the base default.
        /// </summary>
        private const int CZAZNT_BUFFER_EVENT_COUNT = 1024;

        private readonly IManagesEvents _parentManager;
        private readonly MLGViewModel _parentViewModel;

        /// <summary>
        /// Every interpreted report received since the last clear, before filtering; Events holds
        /// only the filtered subset.
        /// </summary>
        private readonly List<EventReport> _allReports;

        private EVENTS_SOURCE selectedType;
        private PrimitiveTypeBindingHelper<int>[] countersServiceValues;
        private IList<FunctionSector> sectors;

        /// <summary>
        /// The value is stored and raised first, then passed on to the observer;
        /// ProcessSourceTypeChange decides whether it is forwarded.
        /// </summary>
        public EVENTS_SOURCE SelectedType { get => selectedType; set { SetProperty(ref selectedType, value); ProcessSourceTypeChange(value); } }

        public PrimitiveTypeBindingHelper<int>[] CountersServiceValues { get => countersServiceValues; set => SetProperty(ref countersServiceValues, value); }

        public IList<FunctionSector> Sectors { get => sectors; set => SetProperty(ref sectors, value); }
        public ModbusEventsController(MLGViewModel parent, IList<FunctionSector> sectors)
        {
            _parentViewModel = parent;
            // The parent is expected to implement IManagesEvents; otherwise this is null and every
            // member that reaches EventsObserver throws NullReferenceException.
            _parentManager = parent as IManagesEvents;
            _allReports = new List<EventReport>();

            // Replaces the collection the base constructor made, which is why it is registered
            // again on the next line.
            Events = new EventsObservableCollection<EventReport>(CZAZNT_BUFFER_EVENT_COUNT);

            EnableCollectionSynchronization(Events);

            // Two counters per sector, write index then read index; 3 sectors give 6 slots, and
            // the array size is fixed here from the argument.
            CountersServiceValues = Enumerable.Range(0, sectors.Count * 2)
                                               .Select((x) => new PrimitiveTypeBindingHelper<int>(0))
                                               .ToArray();

            Filter = new ModbusEventsFilter();
            NumberOfEventsOnPort = EVENTS_TO_FETCH_DEFAULT;
            Sectors = sectors;
        }

        private void ProcessSourceTypeChange(EVENTS_SOURCE currentValue)
        {
            // Values outside the enum are stored by the setter but not forwarded.
            if (!System.Enum.IsDefined(typeof(EVENTS_SOURCE), currentValue))
                return;

            // Only a ModbusEventsObserver can switch its source type; with any other observer the
            // change stays local.
            if (!(_parentManager.EventsObserver is ModbusEventsObserver observer))
                return;

            observer.ChangeSourceType(currentValue);
        }

        public override void AddEventsReports(IEnumerable<EventReport> reports)
        {
            // Without an interpreter the reports pass through unchanged.
            var interpretedReports = Interpreter?.Handle(reports) ?? reports;

            _allReports.AddRange(interpretedReports);

            // All reports were stored above but only those passing the current filter are shown,
            // so a later filter change can bring the others back.
            foreach (EventReport report in Filter.Apply(interpretedReports))
            {
                Events.Prepend(report);
            }
        }

        public void FillWithNewEvents(IEnumerable<EventReport> reports)
        {
            // Fills through TryAdd rather than Prepend and expects a freshly cleared collection,
            // which both fetch methods provide.
            if (Events.Count > 0)
                throw new System.InvalidOperationException("This method works only on empty collections.");

            var interpretedReports = Interpreter?.Handle(reports) ?? reports;

            _allReports.AddRange(interpretedReports);

            foreach (var report in Filter.Apply(interpretedReports))
            {
                Events.TryAdd(report);
            }
        }

        protected override void ClearEventsCollection()
        {
            _allReports.Clear();
            Events.Clear();
        }

        protected override void FetchAllEvents()
        {
            // Runs off the calling thread, so the command returns at once without waiting for the
            // connection check or the fetch.
            Task.Run(async () =>
            {
                if (await _parentViewModel.ConfObj.CanFetch())
                {
                    // Cleared only after the connection check succeeds, so a failed check leaves
                    // the previous events in place.
                    ClearEventsCollection();
                    var eventReports = _parentManager.EventsObserver.FetchAll(CancellationToken.None);
                    FillWithNewEvents(eventReports.ToArray());
                }
                else
                    Reporter.StatusError("Brak połączenia z urządzeniem");
            });
        }

        protected override void FetchSpecifiedNumberOfEvents(int count)
        {
            Task.Run(async () =>
            {
                if (await _parentViewModel.ConfObj.CanFetch())
                {
                    ClearEventsCollection();
                    // The list is already cleared here, so a count of 0 or of 65535 and above
                    // leaves it empty; within this range Convert.ToUInt16 cannot overflow.
                    if (count < UInt16.MaxValue && count > 0)
                    {
                        var eventReports = _parentManager.EventsObserver.FetchNumberOf(CancellationToken.None, System.Convert.ToUInt16(count));
                        FillWithNewEvents(eventReports.ToArray());
                    }
                }
                else
                    Reporter.StatusError("Brak połączenia z urządzeniem");
            });
        }

        protected override void FilterEvents()
        {
            Events.Clear();

            // Rebuilds from the unfiltered store with Prepend, as AddEventsReports does, so the
            // result matches what live additions under the new filter would have shown.
            foreach (var report in Filter.Apply(_allReports))
            {
                Events.Prepend(report);
            }
        }

        protected override void ResetEventCounter()
        {
        }

        protected override void ResetFilters()
        {
            Filter.SetDefaultValues();
            // Refills Events with every stored report without applying the filter.
            Events.Reinitialize(_allReports);
        }

        protected override void SaveEventsToFile()
        {
            // The dialog runs on the calling thread; only the write moves to the thread pool.
            if (FileDialogService.SaveEvents(_parentViewModel.ConfObj.Name, out string filePath))
            {
                System.Threading.Tasks.Task.Run(() => SaveEventsToFile(filePath));
            }
        }

        public Task SaveEventsToFile(string filePath)
        {
            // Cast is lazy, so a stored report that is not a ModbusEventReport throws
            // InvalidCastException during serialization inside SaveAsync's try block and is
            // reported there as a write failure.
            return SaveAsync(_allReports.Cast<ModbusEventReport>(), filePath);
        }

        private async Task SaveAsync(IEnumerable<ModbusEventReport> reports, string filePath)
        {
            try
            {
                var serializer = new CSVSerializer<ModbusEventReport>();
                var serializedString = serializer.Serialize(reports);
                // Encoding.Default is the platform's default encoding, so the bytes written depend
                // on the machine.
                var encodedData = System.Text.Encoding.Default.GetBytes(serializedString);

                // FileMode.Create truncates an existing file or creates a new one.
                using (var writer = System.IO.File.Open(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                {
                    await writer.WriteAsync(encodedData, 0, encodedData.Length);
                    await writer.FlushAsync();
                }
                Reporter.Status(Core.APPLICATION_STATUS.NORMAL, $"{UserMessages.EventsWrittenToFile} {filePath}");
            }
            catch (System.Exception e)
            {
                // Any failure from serialization to the write ends here: the user gets a status
                // error and the exception goes to the log.
                Reporter.StatusError(UserMessages.EventsWriteToFileFailed);
                Reporter.LogError($"Failed to save events reports to file", e);
            }
        }

        protected override async Task ReadServiceCounters()
        {
            if (await _parentViewModel.ConfObj.CanFetch())
            {
                var connection = _parentViewModel.ConfObj.Connection;

                // Sector i fills slots 2i and 2i+1, so sector 1 fills slots 2 and 3; an exception
                // from one sector stops the loop and leaves later slots unchanged.
                for (int i = 0; i < sectors.Count; i++)
                {
                    var indexes = await GetEventsIndexesFromSector(connection, sectors[i]);
                    CountersServiceValues[(i*2)].Prop = indexes.WriteIndex;
                    CountersServiceValues[(i * 2) + 1].Prop = indexes.ReadIndex;
                }
            }
            else
                Reporter.StatusError("Brak połączenia z urządzeniem");
        }

        protected override Task SaveServiceCounters()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passes the flag straight to the observer: true starts observing, false stops it.
        /// </summary>
        protected override void ToggleObservingEvents(bool targetState)
        {
            if (targetState)
            {
                _parentManager.EventsObserver.ToggleActive(true);
            }
            else
            {
                _parentManager.EventsObserver.ToggleActive(false);
            }
        }

        private async Task<EventsIndexes> GetEventsIndexesFromSector(DeviceConnection conn, FunctionSector sector)
        {
            // Requests 4 registers starting at the sector's start address, addressed to the
            // connection's device interface address.
            var request = ModbusFrameFactory.Create(null, conn.DeviceInterfaceAddress, ModbusAccess.ReadRegister, sector.StartAddress, 4);
            // A null response becomes an ArgumentException, which propagates out of
            // ReadServiceCounters to the command.
            var response = await conn.ExchangeReadAsync(request, REQUEST_TYPE.READ, CancellationToken.None, 3) ?? throw new System.ArgumentException("Could not get events indexes from device.");

            // Each index is read as a big-endian 16-bit value at a fixed byte offset of the
            // response: 4, 8 and 10.
            return new EventsIndexes()
            {
                Capacity = response.ToUInt16(4, Endianness.BigEndian),
                WriteIndex = response.ToUInt16(8, Endianness.BigEndian),
                ReadIndex = response.ToUInt16(10, Endianness.BigEndian)
            };
        }
    }
}
