/*
 * Reads an ARNT device's labels and configuration half blocks one request at a time over its
 * connection, keeping only the data part of each reply. Labels are requested from 0 to LabelCount
 * − 1. Configuration blocks run from 0 up to the calendar start page, after which the device's
 * calendar strategy reads the calendar part and appends it. Each request is given a limit of five
 * tries. A block or label reply that comes back null makes the whole fetch return null rather than
 * a partial list.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG.ARNT;
using IxvoNix.Core.ConcreteModels.MLG.ARNT.CalendarReadStrategies;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies.DeviceSpecific
{
    public class ARNTConfigurationFetcher : IConfigurationFetcher
    {
        /// <summary>
        /// Passed to every ExchangeReadAsync call as its try limit.
        /// </summary>
        private const int MAX_COMMUNICATION_TRIES = 5;

        public async Task<List<byte[]>> FetchAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();

            // The progress total is the label count, and each label read advances it by one.
            observer.ResetToLabels(obj.LabelCount);
            List<byte[]> data = new();

            for (byte labelID = 0; labelID < obj.LabelCount; labelID++)
            {
                byte[] frame = await GetLabel(obj, labelID, ct);

                if (frame == null) return null;

                byte[] actualData = frame.GetActualData(maximumBits: 22, dataColumnIndex: 6);
                data.Add(actualData);

                observer.Increment(1);
            }
            return data;
        }

        public async Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();
            // The progress total is fixed at 255 steps, whatever the block count. The calendar
            // reader gets the same observer.
            observer.ResetToConfig(255);
            List<byte[]> data = new();

            // Blocks below the calendar start page are read here, and the pages from it onward are
            // left to the calendar strategy.
            for (int blockID = 0; blockID < CalendarDataStrategy.CALENDAR_START_PAGE; blockID++)
            {
                byte[] frame = await GetConfigurationHalfBlock(obj, (byte)blockID, ct);

                if (frame == null) return null;

                byte[] actualData = frame.GetActualData(maximumBits: 22, dataColumnIndex: 6);
                data.Add(actualData);

                observer.Increment(1);
            }

            // The object must be an ARNT_MLG; its calendar data is added after the plain blocks,
            // keeping page order.
            var calendarConfigurationFetcher = ((obj as ARNT_MLG).CalendarStrategy);
            List<byte[]> calendarData = await calendarConfigurationFetcher.ReadCalendar(ct, observer);
            data.AddRange(calendarData);

            return data;
        }

        private async Task<byte[]> GetConfigurationHalfBlock(ConfigurationObject obj, byte blockID, CancellationToken ct)
        {
            byte[] question = obj.Connection.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, blockID, 0);
            return await obj.Connection.ExchangeReadAsync(question, REQUEST_TYPE.READ, ct, MAX_COMMUNICATION_TRIES);
        }

        private async Task<byte[]> GetLabel(ConfigurationObject obj, byte labelID, CancellationToken ct)
        {
            byte[] frame = obj.Connection.CreateFrame(null, QUESTION_TYPE.LABEL, labelID, 0);
            return await obj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct, MAX_COMMUNICATION_TRIES);
        }
    }
}
