/*
 * Reads a module's configuration half-pages and its labels from the physical device, sending one
 * request per item through the ConfigurationObject's connection. Both public loops reset the
 * progress observer to the full expected count. For each index they check cancellation, send a
 * read frame built by the connection and keep what GetActualData(6, 22) returns from the reply. A
 * null reply stops the loop quietly and returns the list gathered so far, so a caller can get
 * fewer entries than expected without any exception.
 */
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Collections.Generic;
using IxvoNix.Connect.Enums;
using System.Threading.Tasks;
using System.Threading;
using Common.Library;

namespace IxvoNix.Core.DataIO
{
    /// <summary>
    /// Represents a reader of ConfigurationObject object, this instance accesses physical memory via transmission medium.
    /// </summary>
    public class MultiprocessorDeviceConfigurationFetcher : IConfigurationFetcher
    {
        /// <summary>
        /// Passed as the last argument of every ExchangeReadAsync call in this class.
        /// </summary>
        private const int MAX_NUMBER_COMMUNICATION_RETRIES = 5;

        public virtual async Task<List<byte[]>> FetchAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            List<byte[]> labelsData = new List<byte[]>();
            observer.ResetToLabels(obj.LabelCount);
            for (byte labelID = 0; labelID < obj.LabelCount; labelID++)
            {
                ct.ThrowIfCancellationRequested(); 

                byte[] rawData = await GetLabel(obj, labelID, ct);
                // A null reply ends the fetch early: later labels are not requested, and the
                // observer stays short of its total.
                if (rawData == null)
                {
                    break;
                }
                byte[] actualData = rawData.GetActualData(6, 22);
                labelsData.Add(actualData);
                observer.Increment();
            }
            return labelsData;
        }

        public virtual async Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            List<byte[]> configData = new List<byte[]>();
            // The progress total is the number of half-pages, which is also the most entries the
            // returned list can hold.
            observer.ResetToConfig(obj.NumConfigurationHalfPages);
            for (int blockID = 0; blockID < obj.NumConfigurationHalfPages; blockID++)
            {
                ct.ThrowIfCancellationRequested();

                byte[] rawData = await GetConfigurationHalfBlock(obj, (byte)blockID, ct);
                if (rawData == null)
                {
                    break;
                }
                byte[] actualData = rawData.GetActualData(6, 22);
                configData.Add(actualData);
                observer.Increment();
            }
            return configData;
        }

        protected async Task<byte[]> GetConfigurationHalfBlock(ConfigurationObject obj, byte blockID, CancellationToken ct)
        {
            byte[] question = obj.Connection.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, blockID);
            byte[] readResult = await obj.Connection.ExchangeReadAsync(question, REQUEST_TYPE.READ, ct, MAX_NUMBER_COMMUNICATION_RETRIES);
            return readResult;
        }

        protected async Task<byte[]> GetLabel(ConfigurationObject obj, byte labelID, CancellationToken ct)
        {
            byte[] question = obj.Connection.CreateFrame(null, QUESTION_TYPE.LABEL, labelID);
            byte[] readResult = await obj.Connection.ExchangeReadAsync(question, REQUEST_TYPE.READ, ct, MAX_NUMBER_COMMUNICATION_RETRIES);
            return readResult;
        }
    }
}
