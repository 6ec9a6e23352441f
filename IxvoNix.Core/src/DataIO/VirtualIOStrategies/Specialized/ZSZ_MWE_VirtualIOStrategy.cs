/*
 * Moves the configuration of one MWE module under a ZSZ parent between a single 22-byte device
 * page and the object's multi-page layout. Reading fetches that page and scatters its per-entry
 * flag bits and value bytes into blank pages; writing gathers the same fields back into a fresh
 * page. Both directions derive the device page from the module's position among its MWE siblings.
 * Labels are fetched or written one at a time, passing the object's Address along with each call.
 */
using Common.Library;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Specialized
{
    public class ZSZ_MWE_VirtualIOStrategy : ModuleVirtualStrategy
    {
        /// <summary>
        /// Base device page for MWE modules; the first four siblings sit directly after it and
        /// later ones sit 16 pages further on.
        /// </summary>
        private const int FIRST_PAGE = 64;

        private const int NUMBER_OF_PAGES_TO_FETCH = 1;

        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client,
            ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            if (client == null)
                throw new System.ArgumentNullException("client");
            if (obj.Type != typeof(MWE_Model))
                throw new System.ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if (!(obj.Parent is ZSZ_MLG))
                throw new System.ArgumentException("Given ConfigurationObject's parent is not ZSZ");

            observer.ResetToConfig(1);

            // Builds NumConfigurationHalfPages zeroed 22-byte pages; only pages 2, 3 and 4 are
            // filled below, so the object must report at least five pages.
            IEnumerable<int> range = Enumerable.Range(0, obj.NumConfigurationHalfPages);
            List<byte[]> devicePages = range.Select(x => new byte[22]).ToList();

            // Position of this module among the parent's MWE children, in the order
            // FindChildrenOfType returns them.
            int moduleNumber = obj.Parent.FindChildrenOfType<MWE_Model>().ToList().FindIndex(x => x == obj);
            // Example: modules 0–3 map to pages 64–67, module 4 maps to 64 + 0 + 16 = 80 and
            // module 5 to 81.
            int devicePage = FIRST_PAGE + (moduleNumber >= 4 ? moduleNumber - 4 + 16 : moduleNumber);
            byte[] fromDevice = await client.FetchPage(obj, ct, devicePage, 0);
            observer.Increment(1);
            // Each of the eight entries uses two device bytes: byte i*2+1 holds three flags (bit
            // 2, bit 0, bit 1) that become bit i of page 2 byte 1, page 3 byte 6 and page 3 byte
            // 5, and byte i*2+2 is copied to page 4 byte i+1; entry 3, for example, reads bytes 7
            // and 8.
            for (int i = 0; i < 8; i++)
            {
                BitUtils.ToggleBit(ref devicePages[2][1], i, BitUtils.IsBitSet(fromDevice[i * 2 + 1], 2));
                BitUtils.ToggleBit(ref devicePages[3][6], i, BitUtils.IsBitSet(fromDevice[i * 2 + 1], 0));
                BitUtils.ToggleBit(ref devicePages[3][5], i, BitUtils.IsBitSet(fromDevice[i * 2 + 1], 1));
                devicePages[4][i + 1] = fromDevice[2 + i * 2];
            }
            return devicePages;
        }

        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct)
        {
            if (client == null)
                throw new System.ArgumentNullException("client");
            if (obj.Type != typeof(MWE_Model))
                throw new System.ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if (!(obj.Parent is ZSZ_MLG))
                throw new System.ArgumentException("Given ConfigurationObject's parent is not ZSZ");

            // The current in-memory layout is the source for the page that gets written.
            List<byte[]> devicePages = obj.Translate();

            int moduleNumber = obj.Parent.FindChildrenOfType<MWE_Model>().ToList().FindIndex(x => x == obj);
            int devicePage = FIRST_PAGE + (moduleNumber >= 4 ? moduleNumber - 4 + 16 : moduleNumber);
            // Starts zeroed, so bytes 0 and 17–21 are always sent as zero.
            byte[] page = new byte[22];
            // Exact inverse of the read mapping, so a fetch followed by a write preserves these
            // fields.
            for (int i = 0; i < 8; i++)
            {
                BitUtils.ToggleBit(ref page[i * 2 + 1], 0, BitUtils.IsBitSet(devicePages[3][6], i));
                BitUtils.ToggleBit(ref page[i * 2 + 1], 1, BitUtils.IsBitSet(devicePages[3][5], i));
                BitUtils.ToggleBit(ref page[i * 2 + 1], 2, BitUtils.IsBitSet(devicePages[2][1], i));
                page[i * 2 + 2] = devicePages[4][i + 1];
            }
            observer.ResetToConfig(1);
            // Basis pages 2–4 are updated only after a successful write; on failure Basis keeps
            // its previous contents.
            if (await client.WritePage(obj, ct, new PageInfo(devicePage, page), 0))
            {
                observer.Increment(1);

                for (int i = 2; i <= 4; i++)
                    obj.Basis[i] = devicePages[i];

                return true;
            }
            else
                return false;

        }


        /// <summary>
        /// Fetches LabelCount labels by index 0..n-1 and returns them in that order.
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
        /// Writes only the labels GetLabelChanges reports and stops at the first failed write;
        /// labels written before the failure stay written.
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
