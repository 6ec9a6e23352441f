/*
 * Reads and writes an SOLVATIX module under an ATS3 parent, whose data sits in two device regions:
 * four configuration pages from page 18 and ten logic pages from page 54, each indexed by the
 * module's position n among SOLVATIX siblings. Reading builds 34 local pages: two blank, the four
 * configuration pages, 18 blank, then the ten logic pages, so local 2..5 and 24..33 mirror the two
 * regions. Writing sends changed pages from those two local ranges back to the matching device
 * pages, configuration first, and refreshes Basis after each accepted write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Library;

using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Specialized {
    /// <summary>
    /// An SOLVATIX module under ATS3 has two regions: four configuration pages and ten logic pages, each
    /// with its own per-module stride.
    /// </summary>
    public class ATS3_SOLVATIX_VirtualIOStrategy : ModuleVirtualStrategy {
        #region Members
        private int CONFIG_PAGES_TO_DOWNLOAD = 4;
        private int LOGIC_DUPLICATIONS_PAGES_TO_DOWNLOAD = 10;
        #endregion
        #region Override
        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(SOLVATIX_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if(!(obj.Parent is ATS3_MLG)) throw new ArgumentException("Given ConfigurationObject's parent is not ATS3");

            // Progress counts all 14 fetched pages across both regions.
            observer.ResetToConfig(CONFIG_PAGES_TO_DOWNLOAD + LOGIC_DUPLICATIONS_PAGES_TO_DOWNLOAD);

            //pages of copied data
            List<byte[]> data = new List<byte[]>() {
                new byte[22], //page 0 not used
                new byte[22] //page 1 not used
            };

            IEnumerable<SOLVATIX_Model> wyModels = obj.Parent.FindChildrenOfType<SOLVATIX_Model>();
            // Both slots come from the index among SOLVATIX siblings, not OrderNum.
            int objNum = wyModels.IndexOf(obj);

            //configuration
            int loc = 18 + objNum * 4;
            for (int i = loc; i < loc + CONFIG_PAGES_TO_DOWNLOAD; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }
            // These 18 blanks fill local pages 6..23, so the logic pages start at local index 24.
            for (int i = 0; i < 18; i++) data.Add(new byte[22]);

            //logic
            int logicDuplicationsStartPage = 54 + objNum * 10;
            for(int i = logicDuplicationsStartPage; i < logicDuplicationsStartPage + LOGIC_DUPLICATIONS_PAGES_TO_DOWNLOAD; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }

            return data;
        }
        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(SOLVATIX_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if(!(obj.Parent is ATS3_MLG)) throw new ArgumentException("Given ConfigurationObject's parent is not ATS3");

            List<byte[]> newBytes = obj.Translate();
            List<PageInfo> infos = WriterUtils.GetChanges(obj, newBytes).ToList();

            IEnumerable<SOLVATIX_Model> wyModels = obj.Parent.FindChildrenOfType<SOLVATIX_Model>();
            int objNum = wyModels.IndexOf(obj);

            PageInfo[] inputInfos = infos.FindAll(x => x.PageNum >= 2 && x.PageNum <= 5).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();
            // Changed pages outside 2..5 and 24..33 are never written.
            PageInfo[] twentyFourToThirtyThreePageInfos = infos.FindAll(x => x.PageNum >= 24 && x.PageNum <= 33).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();

            // The total is the count of changed pages in both ranges, not the 14 fetched pages.
            observer.ResetToConfig(inputInfos.Length + twentyFourToThirtyThreePageInfos.Length);
            foreach (PageInfo info in inputInfos) {
                int originalPage = info.PageNum;
                info.PageNum -= 2;
                // Local page p maps to p - 2 + 18 + 4n; e.g. page 2 with n = 0 goes to device page
                // 18.
                info.PageNum += 18 + 4 * objNum;
                bool success = await client.WritePage(obj, ct, info);
                if (!success) return false;
                obj.Basis[originalPage] = info.Data; //refresh
                observer.Increment(1);
            }

            foreach (PageInfo info in twentyFourToThirtyThreePageInfos) {
                int originalPage = info.PageNum;
                info.PageNum -= 24;
                // Local page p maps to p - 24 + 54 + 10n; e.g. page 30 with n = 1 goes to device
                // page 70.
                info.PageNum += 54 + objNum * 10;
                bool success = await client.WritePage(obj, ct, info);
                // A failure here returns after all configuration writes have succeeded, leaving
                // those pages written and their Basis refreshed.
                if (!success) return false;
                obj.Basis[originalPage] = info.Data; //refresh
                observer.Increment(1);
            }

            return true;
        }
        #endregion
    }
}
