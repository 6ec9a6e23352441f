using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using IxvoNix.ViewModels.Events.Enums;
using IxvoNix.ViewModels.Events.EventReports;
using IxvoNix.ViewModels.Events.Interfaces;

namespace IxvoNix.ViewModels.Events
{
    /// <summary>
    /// Reads the event log of a TALMEREN device. The device numbers the stored records of the
    /// current port from 0; record n is asked with EVENTS_0A and command number n and answered
    /// with 22 data bytes: 1..7 the time (TALMEREN time format), 8 module ident, 9 Fun, 10 Inf
    /// (one above the catalogue number, which becomes Code), 11 the kind (2 start, 1 end). How
    /// many records there are is the port's counter in the LP_COUNTER answer (data byte 21 the
    /// port, bytes 1 + 2 * port its counter, big-endian), at most 256.
    /// While active, each poll reads the counter and the records added since the previous poll and
    /// hands them to the parent's events controller; a fetch reads them all at once.
    /// </summary>
    public class TALMERENEventsObserver : IComponent, IEventsObserver
    {
        private const int MAX_BUFFER_FAULTS = 6;
        private const int MAX_RECORDS = 256;
        private const int DATA_START_INDEX = 6;
        private const int DATA_BYTES_IN_PAGE = 22;
        private const int COUNTERS_PORT_INDEX = DATA_START_INDEX + 21;
        private const int COUNTERS_FIRST_PORT_INDEX = DATA_START_INDEX + 1;
        private const int MAX_PORT_NUMBER = 7;

        private const int RECORD_IDENT = 8;
        private const int RECORD_FUN = 9;
        private const int RECORD_INF = 10;
        private const int RECORD_KIND = 11;
        private const byte KIND_START = 2;
        private const byte KIND_END = 1;

        private readonly MLGViewModel _parent;

        private bool _active;
        private bool _isFaulted;
        private bool _isObserving;
        private bool _isBlocked;
        private int _faults;

        /// <summary>
        /// Records already shown by live observing; negative until the first poll after
        /// activation, which only takes the count, so older events are left to the fetch commands.
        /// </summary>
        private int _knownRecords = -1;

        public bool IsActive => _active && !_isFaulted && !_isBlocked;
        public bool IsFaulted => _isFaulted;
        public bool IsObserving => _isObserving;
        public bool IsBlocked => _isBlocked;

        public ConfigurationObject ConfObj => _parent.ConfObj;
        public ViewModelBase ViewModel { get; set; }

        public TALMERENEventsObserver(MLGViewModel parent)
        {
            _parent = parent ?? throw new ArgumentNullException(nameof(parent));
            ViewModel = parent;
        }

        /// <summary>
        /// The raw records added since the previous poll, oldest first; null when the device does
        /// not answer.
        /// </summary>
        public async Task<List<byte[]>> ObserveAsync(CancellationToken ct)
        {
            try
            {
                _isObserving = true;

                if (!await ConfObj.CanRead())
                {
                    return null;
                }

                int? stored = await ReadStoredCountAsync(ct);
                if (stored == null)
                {
                    return null;
                }

                var records = new List<byte[]>();

                if (_knownRecords < 0)
                {
                    _knownRecords = stored.Value;
                    return records;
                }

                // A smaller count means the counters were reset, so every stored record is new.
                if (stored.Value < _knownRecords)
                {
                    _knownRecords = 0;
                }

                for (var i = _knownRecords; i < stored.Value; i++)
                {
                    ct.ThrowIfCancellationRequested();

                    var record = await ReadRecordAsync(i, ct);
                    if (record == null)
                    {
                        return null;
                    }

                    if (IsEmpty(record))
                    {
                        break;
                    }

                    records.Add(record);
                }

                _knownRecords += records.Count;
                return records;
            }
            finally
            {
                _isObserving = false;
            }
        }

        /// <summary>
        /// New records go to the parent's events controller; a missing answer counts as a fault.
        /// </summary>
        public void HandleData(List<byte[]> data)
        {
            if (data == null)
            {
                _faults++;
                if (_faults > MAX_BUFFER_FAULTS)
                {
                    ConfObj.ChangeState(DEVICE_STATE.ERROR);
                    _isFaulted = true;
                }

                return;
            }

            _faults = 0;

            if (data.Count > 0 && _parent is IManagesEvents manager && manager.EventsController != null)
            {
                manager.EventsController.AddEventsReports(data.Select(Translate).ToList());
            }
        }

        public IEnumerable<EventReport> FetchAll(CancellationToken ct)
        {
            return FetchNumberOf(ct, 0);
        }

        /// <summary>
        /// The newest count records (all of them for 0), oldest first. The observer is blocked
        /// while the records are read, and reading stops at the first record that is empty or
        /// does not come.
        /// </summary>
        public IEnumerable<EventReport> FetchNumberOf(CancellationToken ct, ushort count)
        {
            ToggleBlock(true);
            try
            {
                var reports = ReadAllReportsAsync(ct).GetAwaiter().GetResult();
                var toSkip = count > 0 ? Math.Max(0, reports.Count - count) : 0;

                foreach (var report in reports.Skip(toSkip))
                {
                    yield return report;
                }
            }
            finally
            {
                ToggleBlock(false);
            }
        }

        public void ToggleActive(bool isActive)
        {
            if (isActive && !_active)
            {
                _knownRecords = -1;
            }

            _active = isActive;
        }

        public void ToggleBlock(bool isBlocked)
        {
            _isBlocked = isBlocked;
        }

        public void Restart()
        {
            _faults = 0;
            _isFaulted = false;
        }

        private async Task<List<EventReport>> ReadAllReportsAsync(CancellationToken ct)
        {
            var reports = new List<EventReport>();
            if (ConfObj.Connection == null)
            {
                return reports;
            }

            // Without a counter answer the records are read until the first empty one.
            var stored = await ReadStoredCountAsync(ct) ?? MAX_RECORDS;

            for (var i = 0; i < stored; i++)
            {
                ct.ThrowIfCancellationRequested();

                var record = await ReadRecordAsync(i, ct);
                if (record == null || IsEmpty(record))
                {
                    break;
                }

                reports.Add(Translate(record));
            }

            return reports.OrderBy(x => x.OccuredTime).ToList();
        }

        /// <summary>
        /// Number of records stored for the current port, at most 256; null without an answer.
        /// </summary>
        private async Task<int?> ReadStoredCountAsync(CancellationToken ct)
        {
            var frame = ConfObj.Connection.CreateFrame(null, QUESTION_TYPE.LP_COUNTER);
            var answer = await ConfObj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct);

            if (answer == null || answer.Length <= COUNTERS_PORT_INDEX)
            {
                return null;
            }

            int port = answer[COUNTERS_PORT_INDEX];
            if (port > MAX_PORT_NUMBER)
            {
                return null;
            }

            int count = Translator.ToUInt16(answer, COUNTERS_FIRST_PORT_INDEX + 2 * port);
            return MathUtils.LimitToRange(count, 0, MAX_RECORDS);
        }

        /// <summary>
        /// The 22 data bytes of record number; null without an answer.
        /// </summary>
        private async Task<byte[]> ReadRecordAsync(int number, CancellationToken ct)
        {
            var frame = ConfObj.Connection.CreateFrame(null, QUESTION_TYPE.EVENTS_0A, (byte)number);
            var answer = await ConfObj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct);

            var record = TALMERENUtils.GetActualData(answer, DATA_START_INDEX, DATA_BYTES_IN_PAGE);
            return record == null || record.Length < DATA_BYTES_IN_PAGE ? null : record;
        }

        private static bool IsEmpty(byte[] record)
        {
            for (var i = 1; i <= RECORD_KIND; i++)
            {
                if (record[i] != 0)
                {
                    return false;
                }
            }

            return true;
        }

        private static EventReport Translate(byte[] record)
        {
            var inf = record[RECORD_INF];

            return new TALMERENEventReport(record[RECORD_FUN], inf, record[RECORD_IDENT], TALMERENUtils.ParseTALMERENTime(record))
            {
                Code = inf > 0 ? (uint)(inf - 1) : 0u,
                EventType = record[RECORD_KIND] == KIND_START
                    ? EVENT_TYPE.START
                    : record[RECORD_KIND] == KIND_END ? EVENT_TYPE.END : EVENT_TYPE.ANY
            };
        }
    }
}
