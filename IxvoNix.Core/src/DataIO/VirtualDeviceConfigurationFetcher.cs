using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using IxvoNix.Core.DataIO.VirtualIOStrategies.Bank;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Threading;
using Common.Library;

namespace IxvoNix.Core.DataIO
{
    /// <summary>
    /// Represents a reader of ConfigurationObject object, this instance accesses virtual memory via transmission medium.
    /// </summary>
    public class VirtualDeviceConfigurationFetcher : IConfigurationFetcher
    {
        /// <summary>
        /// Retry limit for virtual page and label reads.
        /// </summary>
        private const int MAX_ASK_TRIES = 5;

        /// <summary>
        /// <para>
        /// This method fetches configuration data from virtual object.
        /// </para>
        /// </summary>
        /// <param name="obj">Parent calling configuration object.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <param name="observer">Reaction on progression made by this method.</param>
        /// <exception cref="ArgumentException"></exception>
        public async Task<List<byte[]>> FetchAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            // Only virtual objects whose parent is an MLGBase are accepted; any other object
            // throws ArgumentException.
            if(obj.IsVirtual == false)
            {
                throw new ArgumentException("Provided configuration object was not virtual");
            }
            if( !(obj.Parent is MLGBase) )
            {
                throw new ArgumentException("Provided configuration object parent is not a logic device");
            }

            // The per-module strategy decides which pages to request and calls back into FetchPage
            // and FetchLabel.
            ModuleVirtualStrategy moduleConfigurator = VirtualStrategiesBank.Get(obj);

            ct.ThrowIfCancellationRequested();

            // Parent is obviusly a logical device.
            return await moduleConfigurator.ConstructConfiguration(this, obj, observer, ct);
        }

        public async Task<List<byte[]>> FetchAllLabelsAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            if (obj.IsVirtual == false)
            {
                throw new ArgumentException("Provided configuration object was not virtual");
            }
            if( !(obj.Parent is MLGBase) )
            {
                throw new ArgumentException("Provided configuration object parent is not a logic device");
            }

            ModuleVirtualStrategy moduleConfigurator = VirtualStrategiesBank.Get(obj);

            ct.ThrowIfCancellationRequested();

            return await moduleConfigurator.ConstructLabels(this, obj, observer, ct);
        }

        /// <summary>
        /// Fetching single page, location 0 is spare and represents non-existing data.
        /// </summary>
        /// <param name="obj">Parent calling method</param>
        /// <param name="loc">Page number</param>
        /// <returns>Data of page</returns>
        public virtual async Task<byte[]> FetchPage(ConfigurationObject obj, CancellationToken ct, int loc, int special=0)
        {
            byte[] question = obj.Connection.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, (byte)loc, (byte)special);
            byte[] readResult = await obj.Connection.ExchangeReadAsync(question, REQUEST_TYPE.READ_VIRT, ct, MAX_ASK_TRIES);

            // No null check here: a failed read passes null to GetActualData.
            return readResult.GetActualData(6, 22);
        }

        public virtual async Task<byte[]> FetchLabel(ConfigurationObject obj, CancellationToken ct, int loc, int special=0)
        {
            byte[] question = obj.Connection.CreateFrame(null, QUESTION_TYPE.LABEL, (byte)loc, (byte)special);
            byte[] readResult = await obj.Connection.ExchangeReadAsync(question, REQUEST_TYPE.READ_VIRT, ct, MAX_ASK_TRIES);


            return readResult.GetActualData(6, 22);
        }
    }
}
