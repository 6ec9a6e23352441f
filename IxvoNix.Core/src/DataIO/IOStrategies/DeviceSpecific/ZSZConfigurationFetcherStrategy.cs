/*
 * Reads a ZSZ device's configuration as three separate runs of half blocks, 0–104, 176–222 and
 * 240–247, skipping the blocks between them. It returns their data parts as one list of 160
 * entries in that order. Cancellation is checked before every block, and a block that cannot be
 * read throws InvalidOperationException.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies.DeviceSpecific
{
    public class ZSZConfigurationFetcherStrategy : MultiprocessorDeviceConfigurationFetcher
    {
        public override async Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            if (!(obj is ZSZ_MLG)) throw new ArgumentException($"{nameof(ZSZConfigurationFetcherStrategy)} supports only module of type {nameof(ZSZ_MLG)} ");

            // The progress total comes from the object, while this method reads 160 blocks.
            observer.ResetToConfig(obj.NumConfigurationHalfPages);

            List<byte[]> generalConfig = await FetchConfigurationRange(obj, observer, from: 0, count: 105, ct);
            List<byte[]> wsmConfig = await FetchConfigurationRange(obj, observer, from: 176, count: 47, ct);
            List<byte[]> iecConfig = await FetchConfigurationRange(obj, observer, from: 240, count: 8, ct);

            // List index n maps to block n for n < 105, to 176 + (n − 105) for the next 47, and to
            // 240 + (n − 152) for the last 8. The ZSZ writer shifts pages back by the same
            // amounts.
            return Enumerable.Concat(Enumerable.Concat(generalConfig, wsmConfig), iecConfig).ToList();
        }

        private async Task<List<byte[]>> FetchConfigurationRange(ConfigurationObject obj, IProgressObserver observer, int from, int count, CancellationToken ct)
        {
            List<byte[]> dataFromRange = new(capacity: count);

            // The highest block, 247, still fits the byte cast.
            for (int blockID = from; blockID < (from + count); blockID++)
            {
                ct.ThrowIfCancellationRequested();
                byte[] frame = await GetConfigurationHalfBlock(obj, (byte)blockID, ct);
                if (frame == null) throw new InvalidOperationException($"Configuration half block {blockID} could not be read.");

                byte[] actualData = frame.GetActualData(maximumBits: 22, dataColumnIndex: 6);
                dataFromRange.Add(actualData);

                observer.Increment(1);
            }
            return dataFromRange;
        }

    }
}
