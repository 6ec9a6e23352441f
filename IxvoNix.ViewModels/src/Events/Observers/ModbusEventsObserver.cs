/*
 * Reads event records from a Modbus device's circular event memory for an MLG module view model
 * and hands them to the parent's EventsController. Three sources (general, system, excitements)
 * each map to a function sector. ChangeSourceType only records the requested source, and the
 * switch happens at the start of the next ObserveAsync, FetchNumberOf or FetchAll, which also
 * clears the controller's collection. ObserveAsync reads the sector's index registers, works out
 * how many records arrived since the last poll and pulls them in batches through GetEventsData.
 * HandleData then parses those byte slices and passes them on. Repeated null data marks the
 * observer faulted until Restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Protocols.ModbusProtocol;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Enums;
using IxvoNix.Core.Data.ModbusDataObjects;
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.Controllers;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interfaces;
using IxvoNix.ViewModels.Events.Translators;
using IxvoNix.ViewModels.Interfaces;

namespace IxvoNix.ViewModels.Events.Observers
{
    public class ModbusEventsObserver : IComponent, IEventsObserver, Buffers.IObserver
    {
        #region CONSTANTS

        private const int NUMBER_OF_EVENTS_IN_SINGLE_BATCH = 12;
        private const int NUMBER_OF_EXCITEMENT_EVENTS_IN_SINGLE_BATCH = 3;

        /// <summary>
        /// Registers read per batch request, starting at the sector's start address, whatever the
        /// source.
        /// </summary>
        private const int EVENTS_SECTOR_REGISTERS_COUNT = 120;
        private const int SINGLE_EVENT_DATA_REGISTERS_COUNT = 8;
        private const int SINGLE_EXCITEMENT_EVENT_DATA_REGISTERS_COUNT = 32;
        /// <summary>
        /// Byte offset in a response at which register data begins. GetCurrentEventsIndexes reads
        /// its values from this offset.
        /// </summary>
        private const int PREAMBLE_BYTES_COUNT = 4;

        private const int INDEXES_REGISTERS_COUNT = 4;
        private const int DEFAULT_FETCH_VALUE = NUMBER_OF_EVENTS_IN_SINGLE_BATCH * 3;
        private const int ARP_DEFAULT_FETCH_VALUE = NUMBER_OF_EVENTS_IN_SINGLE_BATCH;

        private const int MAX_BUFFER_FAULTS = 5;

        #endregion
        #region FIELDS

        /// <summary>
        /// Czy event bufor włączony?
        /// </summary>
        private bool _active = false;

        /// <summary>
        /// Whether Events Observer is faulted and therefore should not fetch over and over again
        /// </summary>
        private bool _isFaulted;

        /// <summary>
        /// Is fetching events right now
        /// </summary>
        private bool _isObserving;

        /// <summary>
        /// Blocker for SetEventsIndexInModuleAsync function
        /// </summary>
        private bool _isBlocked;

        private byte _readsCounter;

        /// <summary>
        /// Read index seen after the last fetch. -1 means no fetch has been done since start or
        /// since the last source change, so the next ObserveAsync uses the first-run batch size.
        /// </summary>
        private int _eventsBufferControlIndex = -1;

        /// <summary>
        /// Count of null data sets passed to ValidateDataOutput. A successful read does not reset
        /// it; only Restart does.
        /// </summary>
        private int _faults = 0;

        /// <summary>
        ///     Rodzic obserwujący
        /// </summary>
        private MLGViewModel _mlgParent;

        /// <summary>
        ///     Obiekt konfiguracji rodzica
        /// </summary>
        private MLGBase _mlgConfObj;

        /// <summary>
        /// Observed Events Controller
        /// </summary>
        private readonly EventsController _eventsController;

        /// <summary>
        /// From where will the events be fetched
        /// </summary>
        private EVENTS_SOURCE _currentSource;

        /// <summary>
        /// From where should it be fetched next
        /// </summary>
        private EVENTS_SOURCE _nextSource;

        private readonly IEventReportTranslator _eventTranslator;
        private readonly Dictionary<EVENTS_SOURCE, FunctionSector> _sourcesDictionary;

        #endregion
        #region PROPERTIES
        
        /// <summary>
        ///     Czy jest aktywny? I dodatkowo, czy nie jest przegrzany i jest gotowy
        /// </summary>
        public bool IsActive
        {
            // False as soon as the observer is faulted, or blocked while a FetchAll or
            // FetchNumberOf enumeration is running.
            get => _active && !_isFaulted && !_isBlocked;
        }
        
        public bool IsFaulted
        {
            get => _isFaulted;
        }

        public bool IsObserving
        {
            get => _isObserving;
        }

        public bool IsBlocked
        {
            get => _isBlocked;
        }

        public ConfigurationObject ConfObj => Parent.ConfObj;

        /// <summary>
        ///     Właściwość rodzica
        /// </summary>
        public ModuleBaseViewModel Parent => _mlgParent;

        public IBufferDataHandlerStrategy Strategy { get; set; }
        public ViewModelBase ViewModel { get; set; }

        #endregion

        /// <summary>
        /// Parent must be an MLGViewModel, otherwise VerifyParent throws. Sectors must hold exactly
        /// three entries in the order general, system, excitements.
        /// </summary>
        public ModbusEventsObserver(IManagesEvents parent, IList<FunctionSector> sectors)
        {
            VerifyParent(parent as MLGViewModel);
            if (sectors == null || sectors.Count != 3)
            {
                throw new ArgumentException("Sectors collection invalid");
            }

            _eventsController = parent.EventsController;
            _sourcesDictionary = new Dictionary<EVENTS_SOURCE, FunctionSector>
            {
                [EVENTS_SOURCE.GENERAL_EVENTS] = sectors[0],
                [EVENTS_SOURCE.SYSTEM_EVENTS] = sectors[1],
                [EVENTS_SOURCE.EXCITEMENTS] = sectors[2],
            };

            _eventTranslator = new CZAZNTEventReportTranslator();
        }

        /// <summary>
        /// Translates incoming data and calls EventsController
        /// </summary>
        /// <param name="data">Data that should be translates and added to EventsController</param>
        public void HandleData(List<byte[]> data)
        {
            if (ValidateDataOutput(data))
            {
                // Reports that fail to parse come back as null and are left out, so the list can
                // be shorter than data.
                var reports = new List<ModbusEventReport>(data.Count);
                foreach (var eventData in data)
                {
                    var report = TryParseEventReport(eventData);
                    if (report != null)
                    {
                        reports.Add(report as ModbusEventReport);
                    }
                }

                // GetEventsData walks memory backwards from the read cursor. Reversing puts the
                // reports in ascending memory order before they reach the controller.
                reports.Reverse();
                _eventsController.AddEventsReports(reports);
            }
        }

        /// <summary>
        /// Validates whether data received from device is correct
        /// </summary>
        /// <param name="data">Data to validate</param>
        protected bool ValidateDataOutput(List<byte[]> data)
        {
            // Only null counts as a fault; an empty list is valid. The sixth null in a row without
            // Restart sets the device to ERROR and stops IsActive from returning true.
            if (data == null)
            {
                _faults++;
                if (_faults > MAX_BUFFER_FAULTS)
                {
                    ConfObj.ChangeState(DEVICE_STATE.ERROR);
                    _isFaulted = true;
                }

                return false;
            }

            return true;
        }

        public async Task<List<byte[]>> ObserveAsync(CancellationToken ct)
        {
            _isObserving = true;
            ChangeSourceIfNecessary();

            var indexesInfo = await GetCurrentEventsIndexes(ct);
            var readCursorIndex = indexesInfo.ReadIndex;
            List<byte[]> fetchedData = null;
            if (indexesInfo.ReadIndex != _eventsBufferControlIndex)
            {
                var eventsToFetch = 0;
                // First run fetches 36 records for general or system events and 12 for
                // excitements.
                if (_eventsBufferControlIndex < 0)
                {
                    // first run of the observer since its start
                    eventsToFetch = _currentSource !=EVENTS_SOURCE.EXCITEMENTS 
                        ? NUMBER_OF_EVENTS_IN_SINGLE_BATCH * 3 
                        : NUMBER_OF_EVENTS_IN_SINGLE_BATCH;
                }
                else
                {
                    // Ile nowych zdarzeń nadeszło od ostatniego fetcha
                    eventsToFetch = readCursorIndex - _eventsBufferControlIndex < 0
                        ? readCursorIndex - _eventsBufferControlIndex + indexesInfo.Capacity
                        : readCursorIndex - _eventsBufferControlIndex;
                }

                try
                {
                    fetchedData = GetEventsData(ct, readCursorIndex, Convert.ToUInt16(eventsToFetch), indexesInfo.Capacity);
                }
                finally
                {
                    // Runs even when GetEventsData throws, so the control index always moves to
                    // the current read index and the same records are not requested again on the
                    // next poll.
                    var currentIndexesInfo = await GetCurrentEventsIndexes(ct);
                    _eventsBufferControlIndex = currentIndexesInfo.ReadIndex;
                }
            }

            _isObserving = false;

            return fetchedData ?? new List<byte[]>();
        }

        private void ChangeSourceIfNecessary()
        {
            // Resetting the control index makes the next ObserveAsync behave as a first run on the
            // new sector.
            if (_nextSource != _currentSource)
            {
                _currentSource = _nextSource;
                _eventsBufferControlIndex = -1;
                _eventsController.ClearEventsCollectionCommand.Execute(null);
            }
        }

        private async Task<EventsIndexes> GetCurrentEventsIndexes(CancellationToken ct)
        {
            var eventsSector = _sourcesDictionary[_currentSource];
            var interfaceAddress = ConfObj.Connection.DeviceInterfaceAddress;
            // Reads four registers from the sector start. Register 0 holds the capacity, register
            // 2 the write index and register 3 the read index, at two bytes each after the
            // preamble.
            var readFrame = ModbusFrameFactory.Create(null,
                interfaceAddress, ModbusAccess.ReadRegister, eventsSector.StartAddress, INDEXES_REGISTERS_COUNT);

            var exchangeResponse = await ConfObj.Connection.ExchangeReadAsync(readFrame, REQUEST_TYPE.READ, ct)
                ?? throw new ArgumentNullException("Did not receive data with events indexes.");
            
            return new EventsIndexes
            {
                // Poz. pamięci w sektorze M/Zd R/Odczyt; pozycja(U16:22):
                Capacity = Translator.ToUInt16(exchangeResponse, PREAMBLE_BYTES_COUNT),
                WriteIndex = Translator.ToUInt16(exchangeResponse, PREAMBLE_BYTES_COUNT + 4), 
                ReadIndex = Translator.ToUInt16(exchangeResponse, PREAMBLE_BYTES_COUNT + 6)
            };
        }

        public IEnumerable<EventReport> FetchAll(CancellationToken ct)
        {
            // Iterator body: the block is set only when enumeration starts. Both this and the
            // nested FetchNumberOf clear it only if enumeration reaches the end.
            ToggleBlock(true);
            ChangeSourceIfNecessary();

            var yieldedEventsCount = 0;
            var info = GetCurrentEventsIndexes(ct).Result;
            // Passing the capacity makes FetchNumberOf request the whole circular memory.
            foreach (var eventReport in FetchNumberOf(ct, info.Capacity))
            {
                yield return eventReport;
                if (yieldedEventsCount++ > info.Capacity)
                {
                    break;
                }
            }

            ToggleBlock(false);
        }

        public IEnumerable<EventReport> FetchNumberOf(CancellationToken ct, ushort count)
        {
            ToggleBlock(true);
            ChangeSourceIfNecessary();

            var info = GetCurrentEventsIndexes(ct).Result;
            var yieldedEventsCount = 0;
            // A count of 0 means the whole capacity. Any other count is passed through
            // MathUtils.LimitToRange with bounds 0 and capacity.
            var eventsToFetch = count > 0 ? MathUtils.LimitToRange(count, 0, info.Capacity) : info.Capacity;
            var allData = GetEventsData(ct, info.ReadIndex, eventsToFetch, info.Capacity);
            foreach (var eventData in allData)
            {
                // Unlike HandleData, a report that fails to parse is yielded here as null.
                EventReport report = TryParseEventReport(eventData);

                yield return report;
                if (yieldedEventsCount++ > eventsToFetch)
                {
                    break;
                }
            }

            ToggleBlock(false);
        }

        private List<byte[]> GetEventsData(CancellationToken ct, int positionInMemory, int eventsToFetch, ushort capacity)
        {
            var fetchedEvents = 0;
            // The result can hold fewer entries than eventsToFetch, because all-zero slices are
            // dropped and a null response ends the loop early.
            var toReturn = new List<byte[]>(eventsToFetch);
            // Batches are read downwards from this position; each response returns the records
            // stored around the position written into the request.
            var nextPosition = KeepPositionInCZAZ_EventsRange(positionInMemory, capacity);

            // Excitement records are four times larger (32 registers against 8), so only three fit
            // in one batch instead of twelve.
            var fetchBatchSize = _currentSource == EVENTS_SOURCE.EXCITEMENTS
                ? NUMBER_OF_EXCITEMENT_EVENTS_IN_SINGLE_BATCH
                : NUMBER_OF_EVENTS_IN_SINGLE_BATCH;

            var singleEventSize = _currentSource == EVENTS_SOURCE.EXCITEMENTS
                ? SINGLE_EXCITEMENT_EVENT_DATA_REGISTERS_COUNT
                : SINGLE_EVENT_DATA_REGISTERS_COUNT;
            var eventsSector = _sourcesDictionary[_currentSource];
            // Blocks synchronously on each exchange through .Result, so callers on an async path
            // wait for every batch in turn.
            while (fetchedEvents < eventsToFetch)
            {
                // query for periodical data, telling how many registers and beginning at specified address to query
                var pos = new byte[]
                {
                    Convert.ToByte(nextPosition >> 8),
                    Convert.ToByte(nextPosition & 0xFF)
                };

                // One read/write request writes the position into the register at StartAddress +
                // 3, the same register read as ReadIndex, and reads 120 registers from the sector
                // start.
                var readFrame = ModbusFrameFactory.Create(pos,
                    ConfObj.Connection.DeviceInterfaceAddress, ModbusAccess.ReadWriteRegister,
                    eventsSector.StartAddress, EVENTS_SECTOR_REGISTERS_COUNT, eventsSector.StartAddress + 3, 0x0001);

                var exchangeResponse = ConfObj.Connection.ExchangeReadAsync(readFrame, REQUEST_TYPE.READ, ct).Result;
                if (exchangeResponse == null)
                {
                    break;
                }

                // The last batch may be partial: 8 remaining with a batch of 12 gives count 8, so
                // only 8 slices are taken.
                var count = eventsToFetch - fetchedEvents > fetchBatchSize
                    ? fetchBatchSize
                    : eventsToFetch - fetchedEvents;

                fetchedEvents += count;
                // The position always moves back by a full batch, even after a partial one.
                // Example: start 30, batch 12, capacity 100 gives 30, 18, 6, then -6 wraps to 94.
                nextPosition = KeepPositionInCZAZ_EventsRange(nextPosition - fetchBatchSize, capacity);

                // The first 12 bytes of the response are dropped, and the rest is split into
                // slices of two bytes per register for each record. Slices that are all zero are
                // treated as empty memory slots.
                var data = exchangeResponse
                    .Skip(12)
                    .Split(singleEventSize * 2)
                    .Take(count)
                    .Where(IsNotEmpty)
                    .ToList();

                toReturn.AddRange(data);
            }

            return toReturn;
        }

        private bool IsNotEmpty(byte[] array)
        {
            for (var index = 0; index < array.Length; index++)
            {
                if (array[index] != 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Wraps a position by a single capacity. Example with capacity 100: 105 becomes 5 and -6
        /// becomes 94. A value equal to the capacity is returned unchanged.
        /// </summary>
        private ushort KeepPositionInCZAZ_EventsRange(int nextPosition, ushort capacity)
        {
            if (nextPosition > capacity)
            {
                return Convert.ToUInt16(nextPosition - capacity);
            }
            else if (nextPosition < 0)
            {
                return Convert.ToUInt16(capacity - Math.Abs(nextPosition));
            }
            else
            {
                return Convert.ToUInt16(nextPosition);
            }
        }

        private EventReport TryParseEventReport(byte[] data)
        {
            try
            {
                return _eventTranslator.Translate(data);
            }
            catch (Exception ex)
            {
                // The raw bytes are logged as hex so the failing record can be inspected. The null
                // return lets callers skip the record.
                Reporter.LogError("Failed to parse event data. Data " + BitConverter.ToString(data), ex);
                return null;
            }
        }

        public void ToggleActive(bool isActive)
        {
            _active = isActive;
        }

        public void ToggleBlock(bool isBlocked)
        {
            _isBlocked = isBlocked;
        }

        /// <summary>
        /// Clears the fault state so observing can resume. The device state set on fault is left
        /// unchanged here.
        /// </summary>
        public void Restart()
        {
            _isFaulted = false;
            _faults = 0;
        }

        public void ChangeSourceType(EVENTS_SOURCE currentValue)
        {
            // Only recorded here; the switch is made by ChangeSourceIfNecessary on the next fetch.
            _nextSource = currentValue;
        }
        private void VerifyParent(ModuleBaseViewModel newParent)
        {
            // A null parent, or any type other than MLGViewModel, falls to the default case and
            // throws.
            switch (newParent)
            {
                case MLGViewModel mlgVm:
                    _mlgParent = mlgVm;
                    _mlgConfObj = mlgVm.ConfObj as MLGBase;
                    break;
                default:
                    throw new NotSupportedException(
                        $"ModbusEventsObserver, parent verification fail, received parent of type {newParent?.GetType()}");
            }
        }
    }
}
