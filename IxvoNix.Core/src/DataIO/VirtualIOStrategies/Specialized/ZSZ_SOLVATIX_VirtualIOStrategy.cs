/*
 * Reads and writes the configuration of a SOLVATIX channel under a ZSZ parent, where each channel
 * owns a block of 16 device pages starting at page 128. Reading fetches NumConfigurationHalfPages
 * consecutive pages from the channel's block. Writing sends only the pages WriterUtils.GetChanges
 * reports, shifting each local page number into the block and recording it in Basis after it
 * succeeds. Labels follow the same fetch-all and write-changed pattern as the other strategies.
 */
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Specialized
{
    public class ZSZ_SOLVATIX_VirtualIOStrategy : ModuleVirtualStrategy
    {
        /// <summary>
        /// Channel n uses pages 128 + 16n through 143 + 16n; channel 2, for example, covers
        /// 160–175.
        /// </summary>
        private const int FIRST_ADV_CONFIG_PAGE = 128;

        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            if (client == null)
                throw new System.ArgumentNullException("client");
            if (obj.Type != typeof(ZSZ_SOLVATIX_Model))
                throw new System.ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if (!(obj.Parent is ZSZ_MLG))
                throw new System.ArgumentException("Given ConfigurationObject's parent is not ZSZ");

            // Calibrate the progress bar
            observer.ResetToConfig(obj.NumConfigurationHalfPages);

            // grab the sc number
            int channel = obj.Parent.FindChildrenOfType<ZSZ_SOLVATIX_Model>().ToList().FindIndex(x => x == obj);

            // Begin constructing
            List<byte[]> configurationPages = new List<byte[]>(obj.NumConfigurationHalfPages);
            // fetch pages
            int loc = FIRST_ADV_CONFIG_PAGE + channel * 16;

            // Example: channel 1 with four half pages fetches device pages 144–147; more than 16
            // half pages would run into the next channel's block.
            for (int i = 0; i < obj.NumConfigurationHalfPages; i++)
            {
                byte[] p = await client.FetchPage(obj, ct, i + loc, 0);

                if (p != null)
                {
                    configurationPages.Add(p);
                    observer.Increment(1);
                }
                else
                {
                    // A single missing page aborts the whole read; the pages fetched so far are
                    // discarded and the caller receives null.
                    return null;
                }
            }

            // Finish bar
            return configurationPages;
        }

        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client,
            ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            if (obj.Type != typeof(ZSZ_SOLVATIX_Model))
                throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if (!(obj.Parent is ZSZ_MLG))
                throw new ArgumentException("Given ConfigurationObject's parent is not ZSZ");

            // Snapshot of the current layout that GetChanges compares against to select pages to
            // send.
            List<byte[]> basis = obj.Translate();
            int channel = obj.Parent.FindChildrenOfType<ZSZ_SOLVATIX_Model>().ToList().FindIndex(x => x == obj);
            // Same block arithmetic as the read path, so a written page lands where it would be
            // fetched from.
            int loc = FIRST_ADV_CONFIG_PAGE + channel * 16;

            // Collect data to write
            List<PageInfo> changes = WriterUtils.GetChanges(obj, basis).ToList();

            // Initiate progress bar logic
            observer.ResetToConfig(changes.Count);

            // Write each page one at a time
            // & increment the bar accordingly for every task complete
            foreach (var info in changes)
            {
                // Basis is indexed by the local page number, so it is saved before the PageInfo is
                // shifted into device numbering.
                int originalPage = info.PageNum;
                // This mutates the PageInfo taken from changes in place.
                info.PageNum = info.PageNum + loc;
                if (!(await client.WritePage(obj, ct, info, 0)))
                {
                    // exit writing loop on failure
                    return false;
                }
                // Basis is updated per page, so after a mid-loop failure it already reflects the
                // pages that were written.
                obj.Basis[originalPage] = info.Data;
                observer.Increment(1);
            }
            return true;
        }


        /// <summary>
        /// Fetches LabelCount labels in index order, passing the object's Address with each
        /// request.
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
        /// Writes only changed labels and returns false at the first failure, leaving earlier label
        /// writes in place.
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
