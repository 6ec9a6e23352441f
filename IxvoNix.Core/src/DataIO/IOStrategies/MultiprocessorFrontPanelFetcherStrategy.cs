/*
 * Reads a front panel's configuration and labels page by page through the object's own connection,
 * advancing the observer once per page. Each request is built with CreateFrame and sent with up to
 * five tries, and the part of the reply that GetActualData(6, 22) selects is kept. A page with no
 * reply makes the whole read return null, dropping what was already collected.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Core.DataIO.Interfaces;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IxvoNix.Core.DataIO.Progress;
using Common.Library;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class MultiprocessorFrontPanelFetcherStrategy : IConfigurationFetcher
    {
        private const int MAX_COMMUNICATION_RETRIES = 5;

        public async Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();
            List<byte[]> data = new List<byte[]>();

            // The progress total is the page count. The two loops below fetch that many entries
            // when there are at least two pages, and always fetch the last two.
            observer.ResetToConfig(obj.NumConfigurationHalfPages);

            //non-board pages
            for (int blockID = 0; blockID < obj.NumConfigurationHalfPages - 2; blockID++)
            {
                ct.ThrowIfCancellationRequested();
                // Ordinary pages use IDs from 0 up to the count minus 3; for 10 pages that is 0–7,
                // and with fewer than 3 pages this loop fetches nothing.
                byte[] response = await GetConfigurationHalfBlock(obj, (byte)blockID, ct);
                if (response == null)
                {
                    return null;
                }

                byte[] dataPart = response.GetActualData(6, 22);
                data.Add(dataPart);
                observer.Increment();
            }

            //board pages
            for (int blockID = 0; blockID < 2; blockID++)
            {
                ct.ThrowIfCancellationRequested();
                // The last two pages use IDs 132 and 133 instead of continuing the sequence; for
                // 10 pages the result holds IDs 0–7, then 132 and 133.
                byte cID = (byte)(blockID + 132);
                byte[] response = await GetConfigurationHalfBlock(obj, cID, ct);
                if (response == null)
                {
                    return null;
                }

                byte[] dataPart = response.GetActualData(6, 22);
                data.Add(dataPart);
                observer.Increment();
            }
            return data;
        }

        public async Task<List<byte[]>> FetchAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();
            List<byte[]> data = new List<byte[]>();
            observer.ResetToLabels(obj.LabelCount);
            for (byte labelID = 0; labelID < obj.LabelCount; labelID++)
            {
                ct.ThrowIfCancellationRequested();
                // One request per label; each label's position in the result list matches its ID.
                byte[] response = await GetLabel(obj, labelID, ct);
                if (response == null)
                {
                    return null;
                }

                byte[] dataPart = response.GetActualData(6, 22);
                data.Add(dataPart);
                observer.Increment();
            }
            return data;
        }

        private async Task<byte[]> GetConfigurationHalfBlock(ConfigurationObject obj, byte blockID, CancellationToken ct)
        {
            byte[] frame = obj.Connection.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, blockID, 0);
            return await obj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct, MAX_COMMUNICATION_RETRIES);
        }

        private async Task<byte[]> GetLabel(ConfigurationObject obj, byte labelID, CancellationToken ct)
        {
            byte[] frame = obj.Connection.CreateFrame(null, QUESTION_TYPE.LABEL, labelID, 0);
            return await obj.Connection.ExchangeReadAsync(frame, REQUEST_TYPE.READ, ct, MAX_COMMUNICATION_RETRIES);
        }
    }
}
