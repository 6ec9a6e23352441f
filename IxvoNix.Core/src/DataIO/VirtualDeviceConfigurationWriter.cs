/*
 * Writes a virtual configuration object's configuration pages and labels to the device. Each
 * public entry point looks up the module strategy for the object in VirtualStrategiesBank and
 * returns that strategy's task. WritePage and WriteLabel each send one order frame and report
 * whether the device confirmed it.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.VirtualIOStrategies.Bank;
using System;
using System.Threading.Tasks;
using System.Threading;
using IxvoNix.Connect.Enums;
using Common.Library;

namespace IxvoNix.Core.DataIO
{
    /// <summary>
    /// Represents a writer of ConfigurationObject object, this instance accesses virtual memory via transmission medium.
    /// </summary>
    public class VirtualDeviceConfigurationWriter : IConfigurationWriter
    {
        /// <summary>
        /// The null check runs before the strategy lookup, which receives the object.
        /// </summary>
        public Task<bool> WriteAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            if(obj == null)
            {
                throw new NullReferenceException("ConfigurationObject cannot be null.");
            }

            ModuleVirtualStrategy moduleConfigurator = VirtualStrategiesBank.Get(obj);
            // Cancellation is checked only once here, before the strategy starts, so any later
            // checks depend on the strategy passing ct down to the exchanges.
            ct.ThrowIfCancellationRequested();
            // The strategy drives the writes and calls back into WritePage and WriteLabel on this
            // writer.
            return moduleConfigurator.ConstructConfiguration(this, obj, observer, ct);
        }

        /// <summary>
        /// The method is not async, so the null check and the strategy lookup throw straight to the
        /// caller instead of being stored in the returned task.
        /// </summary>
        public Task<bool> WriteAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            if(obj == null)
            {
                throw new NullReferenceException("ConfigurationObject cannot be null.");
            }

            ModuleVirtualStrategy moduleConfigurator = VirtualStrategiesBank.Get(obj);
            ct.ThrowIfCancellationRequested();

            return moduleConfigurator.ConstructLabels(this, obj, observer, ct);
        }

        public async Task<bool> WritePage(ConfigurationObject obj, CancellationToken ct, PageInfo page, int special=0)
        {
            // PageNum and special are both cast to byte, so values above 255 wrap around. Special
            // stays 0 unless the strategy passes one.
            byte[] confirmationRequestFrame = obj.Connection.CreateFrame(page.Data, ORDER_TYPE.CONFIGURATION, (byte)page.PageNum, (byte)special);
            // The exchange checks replies with IsConfirmationFrame and gets a limit of three
            // attempts.
            return await obj.Connection.ExchangeWriteAsync(confirmationRequestFrame, TALMERENUtils.IsConfirmationFrame, ct, 3);
        }

        public async Task<bool> WriteLabel(ConfigurationObject obj, CancellationToken ct, PageInfo page, int special=0)
        {
            byte[] confirmationRequestFrame = obj.Connection.CreateFrame(page.Data, ORDER_TYPE.LABEL, (byte)page.PageNum, (byte)special);
            return await obj.Connection.ExchangeWriteAsync(confirmationRequestFrame, TALMERENUtils.IsConfirmationFrame, ct, 3);
        }
    }
}
