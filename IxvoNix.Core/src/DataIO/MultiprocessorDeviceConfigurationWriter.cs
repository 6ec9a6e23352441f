/*
 * Writes a module's configuration and labels to the physical device, sending only the pages that
 * differ from the last known device copy held in obj.Basis. Each public method translates the
 * object to raw pages, asks WriterUtils for the changed ones and writes them in order. For each
 * page it waits for a confirmation frame, with up to three tries. A failed page makes the method
 * return false at once, and the pages written before it stay written and stay recorded in Basis.
 */
using IxvoNix.Connect.Enums;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using System.Threading.Tasks;
using System.Linq;
using System;
using System.Threading;
using Common.Library;

namespace IxvoNix.Core.DataIO
{
    /// <summary>
    /// Represents a writer of ConfigurationObject object, this instance accesses physical memory via transmission medium.
    /// </summary>
    public class MultiprocessorDeviceConfigurationWriter : IConfigurationWriter
    {
        public virtual async Task<bool> WriteAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            // Cancellation is checked only here; after this the token is passed on to each
            // exchange.
            ct.ThrowIfCancellationRequested();

            var rawData = obj.Translate();
            // ToList runs the whole comparison against Basis before any write updates Basis, and
            // it gives the observer its total.
            var changes = WriterUtils.GetChanges(obj, rawData).ToList();
            observer.ResetToConfig(changes.Count);
            foreach (var item in changes)
            {
                if (!await WriteConfigurationHalfBlock(obj, item, ct))
                {
                    return false;
                }

                // Storing the written bytes as the new basis keeps a later call from sending this
                // page again.
                obj.Basis[item.PageNum] = item.Data;
                observer.Increment();
            }
            return true;
        }

        public virtual async Task<bool> WriteAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();

            var rawData = obj.Translate();
            var changes = WriterUtils.GetLabelChanges(obj, rawData).ToList();
            observer.ResetToLabels(changes.Count);
            foreach (var item in changes)
            {
                if (!await WriteLabel(obj, item, ct))
                {
                    return false;
                }

                obj.Basis[item.PageNum] = item.Data;
                observer.Increment();
            }
            return true;
        }

        protected async Task<bool> WriteConfigurationHalfBlock(ConfigurationObject obj, PageInfo page, CancellationToken ct)
        {
            byte[] confirmationRequestFrame = obj.Connection.CreateFrame(page.Data, ORDER_TYPE.CONFIGURATION, (byte)page.PageNum);
            return await obj.Connection.ExchangeWriteAsync(confirmationRequestFrame, TALMERENUtils.IsConfirmationFrame, ct, 3);
        }

        protected async Task<bool> WriteLabel(ConfigurationObject obj, PageInfo page, CancellationToken ct)
        {
            byte[] confirmationRequestFrame = obj.Connection.CreateFrame(page.Data, ORDER_TYPE.LABEL, (byte)page.PageNum);
            return await obj.Connection.ExchangeWriteAsync(confirmationRequestFrame, TALMERENUtils.IsConfirmationFrame, ct, 3);
        }
    }
}
