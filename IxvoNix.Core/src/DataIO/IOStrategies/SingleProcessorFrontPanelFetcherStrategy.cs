/*
 * Reads a front panel's configuration half-pages and label pages from the device one request at a
 * time and returns the extracted data in page order. Both public fetchers reset the progress
 * observer to the expected count, check cancellation before each request, ask through a private
 * helper and stop at the first page with no reply. The helpers build the question on the parent's
 * connection but exchange it over the object's own connection with READ_VIRT and 3 tries, so
 * obj.Parent and both connections must be set before either fetcher is called.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Common.Library;

using IxvoNix.Connect.Enums;
using IxvoNix.Core.DataIO.Connection;

#endregion

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class SingleProcessorFrontPanelFetcherStrategy : Interfaces.IConfigurationFetcher
    {
        /// <summary>
        /// Reads labels in order and stops at the first one with no reply. The result can therefore
        /// hold fewer than LabelCount entries.
        /// </summary>
        public async Task<List<byte[]>> FetchAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, Progress.IProgressObserver observer)
        {
            var labelsData = new List<byte[]>();
            observer.ResetToLabels(obj.LabelCount);
            // The byte counter is also the label number sent in the request, so label 0 is asked
            // for first and entries are added in label order.
            for (byte labelID = 0; labelID < obj.LabelCount; labelID++)
            {
                ct.ThrowIfCancellationRequested();

                var labelBlock = await GetLabel(obj, labelID, ct);
                if (labelBlock == null)
                {
                    break;
                }

                // Each stored entry is what GetActualData(6, 22) returns from the reply, not the
                // reply itself.
                byte[] labelData = Common.Library.TALMERENUtils.GetActualData(labelBlock, 6, 22);
                labelsData.Add(labelData);

                observer.Increment(1);
            }

            return labelsData;
        }

        /// <summary>
        /// Reads configuration half-pages in order and stops at the first missing reply. Callers
        /// may get a shorter list.
        /// </summary>
        public async Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, Progress.IProgressObserver observer)
        {
            var configData = new List<byte[]>();

            observer.ResetToConfig(obj.NumConfigurationHalfPages);
            // Total is set again to the same half-page count right after the reset, so the
            // observer expects one increment per half-page requested.
            observer.Total = obj.NumConfigurationHalfPages;

            // The block number sent to the device is the loop counter, so list index n always
            // holds half-page n until the first gap ends the loop.
            for (byte blockID = 0; blockID < obj.NumConfigurationHalfPages; blockID++)
            {
                ct.ThrowIfCancellationRequested();

                var configBlock = await GetConfigurationHalfBlock(obj, blockID, ct);
                if (configBlock == null)
                {
                    break;
                }

                byte[] configData1Page = Common.Library.TALMERENUtils.GetActualData(configBlock, 6, 22);

                configData.Add(configData1Page);

                observer.Increment(1);
            }

            return configData;
        }

        private async Task<byte[]> GetConfigurationHalfBlock(ConfigurationObject obj, byte blockID, CancellationToken ct)
        {
            // The request is built on the parent's connection but sent over this object's
            // connection.
            var askFrame = obj.Parent.Connection.CreateFrame(null, QUESTION_TYPE.VIRT_MLC_CONF, blockID);
            return await obj.Connection.ExchangeReadAsync(askFrame, REQUEST_TYPE.READ_VIRT, ct, 3);
        }

        /// <summary>
        /// Labels use the VIRT_MLC_TEXT question, while configuration uses VIRT_MLC_CONF; both are
        /// answered through READ_VIRT.
        /// </summary>
        private async Task<byte[]> GetLabel(ConfigurationObject obj, byte labelID, CancellationToken ct)
        {
            var askFrame = obj.Parent.Connection.CreateFrame(null, QUESTION_TYPE.VIRT_MLC_TEXT, labelID);
            return await obj.Connection.ExchangeReadAsync(askFrame, REQUEST_TYPE.READ_VIRT, ct, 3);
        }
    }
}
