/*
 * Writes the changed configuration and label pages of a single-processor device, using its virtual
 * MLC order types. Each page is sent as one frame that needs confirmation. After a confirmed
 * write, the page is copied into obj.Basis, so Basis tracks what the device now holds. A failed
 * write stops the run with false, and Basis keeps the pages written before it.
 */
#region Using Directives

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using IxvoNix.Connect.Enums;

#endregion

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class SingleProcessorFrontPanelWriterStrategy : Interfaces.IConfigurationWriter
    {
        public async Task<bool> WriteAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, Progress.IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();

            var configurationData = obj.Translate();
            var changed = WriterUtils.GetChanges(obj, configurationData).ToList();
            // The observer count is taken before the last page is appended, so it covers only the
            // pages reported as changed.
            observer.ResetToConfig(changed.Count);

            // add last page so the config will be validated by reading the firmware
            changed.Add(new PageInfo((byte)(obj.NumConfigurationHalfPages - 1), configurationData[obj.NumConfigurationHalfPages - 1]));

            foreach (var page in changed)
            {
                var frame = obj.Connection.CreateFrame(page.Data, ORDER_TYPE.VIRT_MLC_CONF, (byte)page.PageNum);
                if (await obj.Connection.ExchangeWriteAsync(frame, Common.Library.TALMERENUtils.IsConfirmationFrame, ct, 3) == false)
                {
                    return false;
                }

                obj.Basis[page.PageNum] = page.Data;
                observer.Increment(1);
            }

            return true;
        }

        public async Task<bool> WriteAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, Progress.IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();

            var configurationData = obj.Translate();
            var changed = WriterUtils.GetLabelChanges(obj, configurationData).ToList();

            observer.ResetToLabels(changed.Count);

            foreach (var page in changed)
            {
                var frame = obj.Connection.CreateFrame(page.Data, ORDER_TYPE.VIRT_MLC_TEXT, (byte)page.PageNum);
                if (await obj.Connection.ExchangeWriteAsync(frame, Common.Library.TALMERENUtils.IsConfirmationFrame, ct, 3) == false)
                {
                    return false;
                }
                // Label pages are stored after the configuration half-pages in Basis. With 10
                // configuration half-pages, label page 2 is stored at index 12.
                obj.Basis[obj.NumConfigurationHalfPages + page.PageNum] = page.Data;
                observer.Increment(1);
            }
            return true;
        }
    }
}
