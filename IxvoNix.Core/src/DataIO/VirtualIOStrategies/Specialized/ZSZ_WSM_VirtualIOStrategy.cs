/*
 * Reads and writes a WSM module under a ZSZ parent as one device page. That page sits at 96 plus
 * the module's index among its WSM siblings. Reading returns a one-element list holding the
 * fetched page. Writing sends the first translated page and records it in Basis[0] only after the
 * device accepts it. Labels are fetched or written one at a time, using the object's Address.
 */
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Specialized
{
    public class ZSZ_WSM_VirtualIOStrategy : ModuleVirtualStrategy
    {
        /// <summary>
        /// Base device page; module n among the parent's WSM children uses page 96 + n, so module 2
        /// uses page 98.
        /// </summary>
        private const int FIRST_PAGE = 96;

        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            // This checks the object's runtime type, while the MWE and SOLVATIX strategies compare
            // obj.Type.
            if (!(obj is WSM_Model))
                throw new ArgumentException("Given ConfigurationObject must be the type of WSM");
            if (!(obj.Parent is ZSZ_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not ZSZ");

            observer.ResetToConfig(1);

            // The index comes from reference lookup in the parent's WSM children, so obj must be
            // one of those instances.
            int moduleNumber = obj.Parent.FindChildrenOfType<WSM_Model>().ToList().IndexOf((WSM_Model)obj);
            // A single page holds the whole configuration, which is why the progress bar is sized
            // to one step.
            byte[] data = await client.FetchPage(obj, ct, FIRST_PAGE + moduleNumber, 0);

            observer.Increment(1);

            return new List<byte[]> { data };
        }

        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            if (!(obj is WSM_Model))
                throw new ArgumentException("Given ConfigurationObject must be the type of WSM");
            if (!(obj.Parent is ZSZ_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not ZSZ");

            int moduleNumber = obj.Parent.FindChildrenOfType<WSM_Model>().ToList().IndexOf((WSM_Model)obj);

            // Only the first translated page is sent; any further pages are ignored.
            List<byte[]> rawData = obj.Translate();

            observer.ResetToConfig(1);
            if (await client.WritePage(obj, ct, new PageInfo(FIRST_PAGE + moduleNumber, rawData[0]), 0))
            {
                observer.Increment(1);

                // Basis[0] is updated only after a successful write; on failure the method returns
                // false and leaves Basis untouched.
                obj.Basis[0] = rawData[0];

                return true;
            }
            return false;

        }


        /// <summary>
        /// Fetches LabelCount labels in index order and returns them in the same order.
        /// </summary>
        public override async Task<List<byte[]>> ConstructLabels(VirtualDeviceConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            // Cancel if needed
            ct.ThrowIfCancellationRequested();
            List<byte[]> data = new List<byte[]>();

            // Calibrate the progress bar
            observer.ResetToLabels(obj.LabelCount);
            var special = obj.Address;

            for (int i = 0; i < obj.LabelCount; i++)
            {
                byte[] labelData = await client.FetchLabel(obj, ct, i, special);
                data.Add(labelData);
                observer.Increment(1);
            }
            return data;
        }

        /// <summary>
        /// Writes only the labels that GetLabelChanges reports and stops at the first failure;
        /// labels written before it stay on the device.
        /// </summary>
        public override async Task<bool> ConstructLabels(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            // Cancel if needed
            ct.ThrowIfCancellationRequested();
            List<byte[]> basis = obj.Translate();
            List<PageInfo> changes = WriterUtils.GetLabelChanges(obj, basis).ToList();
            var special = obj.Address;

            // Initiate progress bar logic
            observer.ResetToConfig(changes.Count);

            // Write each page one at a time
            // & increment the bar accordingly for every task complete
            foreach (var item in changes)
            {
                if (!(await client.WriteLabel(obj, ct, item, special)))
                    return false;

                observer.Increment(1);
            }
            return true;
        }
    }
}
