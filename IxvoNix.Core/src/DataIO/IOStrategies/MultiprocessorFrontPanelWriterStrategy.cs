/*
 * Writes the changed configuration and label pages of a configuration object to a multiprocessor
 * device, one confirmed frame per page. Both methods translate the object and ask WriterUtils for
 * the changed pages. They reset the progress observer to that count, then send the pages in order
 * and step the observer after each confirmed write. The first unconfirmed page ends the run with
 * false, and the pages before it stay written.
 */
#region Using Directives

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using IxvoNix.Connect.Enums;

#endregion

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class MultiprocessorFrontPanelWriterStrategy : Interfaces.IConfigurationWriter
    {
        public async Task<bool> WriteAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, Progress.IProgressObserver observer)
        {
            ct.ThrowIfCancellationRequested();

            var configurationData = obj.Translate();
            var changed = WriterUtils.GetChanges(obj, configurationData).ToList();

            observer.ResetToConfig(changed.Count);
            // The last two configuration half-pages are renumbered in place so that they go out
            // from 0x84 upward. With NumConfigurationHalfPages = 10, pages 8 and 9 are sent as
            // 0x84 and 0x85. The items in the changed list are modified directly, so the loop
            // below builds its frames from the new numbers.
            foreach (var item in changed.FindAll(x => (x.PageNum >= obj.NumConfigurationHalfPages - 2) && (x.PageNum <= obj.NumConfigurationHalfPages - 1)))
            {
                item.PageNum -= (obj.NumConfigurationHalfPages - 2);
                item.PageNum += 0x84;
            }

            foreach (var item in changed)
            {
                var frame = obj.Connection.CreateFrame(item.Data, ORDER_TYPE.CONFIGURATION, (byte)item.PageNum);
                if (await obj.Connection.ExchangeWriteAsync(frame, Common.Library.TALMERENUtils.IsConfirmationFrame, ct, 3) == false)
                {
                    return false;
                }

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

            foreach (var item in changed)
            {
                var frame = obj.Connection.CreateFrame(item.Data, ORDER_TYPE.LABEL, (byte)item.PageNum);
                if (await obj.Connection.ExchangeWriteAsync(frame, Common.Library.TALMERENUtils.IsConfirmationFrame, ct, 3) == false)
                {
                    return false;
                }

                observer.Increment(1);
            }
            return true;
        }
    }
}
