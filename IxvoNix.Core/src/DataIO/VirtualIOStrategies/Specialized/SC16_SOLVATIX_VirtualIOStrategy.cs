/*
 * Reads and writes an SOLVATIX module's settings held in an SC16 parent's paged memory,
 * translating between the module's 34 local pages and three remote slots. The reader builds the
 * local list strictly in order (two blank pages, four configuration pages, sixteen logic pages,
 * ten blank pages, two extra pages), so local indexes 2..5, 6..21 and 32..33 line up with the
 * slots the writer targets. The writer diffs the translated pages against Basis with
 * WriterUtils.GetChanges, sends only changed pages from those three ranges, and refreshes Basis
 * for each page once its write succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Library;

using IxvoNix.Core.ConcreteModels.MLG.SC16;
using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Specialized {
    /// <summary>
    /// An SOLVATIX module under SC16 is spread over three regions: configuration slotted by OrderNum,
    /// then logic and two extra pages slotted by sibling index.
    /// </summary>
    public class SC16_SOLVATIX_VirtualIOStrategy : ModuleVirtualStrategy {
        #region Members
        /// <summary>
        /// Page counts of the three fetched regions; with the two leading and ten middle blank
        /// pages they make the 34 local pages.
        /// </summary>
        private int FIRST_PAGES_BATCH = 4;
        private int SECOND_PAGES_BATCH = 16;
        private int DUPLICATIONS_NEGATIONS_PAGES = 2;
        #endregion
        #region Override
        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(SOLVATIX_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if(!(obj.Parent is SC16_MLG)) throw new ArgumentException("Given ConfigurationObject's parent is not SC16");

            // Progress total is 22, the fetched pages only.
            observer.ResetToConfig(FIRST_PAGES_BATCH + SECOND_PAGES_BATCH + DUPLICATIONS_NEGATIONS_PAGES);

            //pages of copied data
            List<byte[]> data = new List<byte[]>() {
                new byte[22], //page 0 not used
                new byte[22] //page 1 not used
            };

            // Logic and extra slots use this sibling index; e.g. the second SOLVATIX child (objNum
            // 1) reads logic from 66..81 and extra pages from 132..133.
            IEnumerable<SOLVATIX_Model> wyModels = obj.Parent.FindChildrenOfType<SOLVATIX_Model>();
            int objNum = wyModels.IndexOf(obj);

            //configuration
            int loc = 6 + obj.OrderNum * 4;
            // Configuration starts at 6 + 4 * OrderNum, e.g. OrderNum 2 reads 14..17 into local
            // pages 2..5.
            for (int i = loc; i < loc + FIRST_PAGES_BATCH; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }
            
            //logic
            int secondBatchPage = 50 + objNum * 16;
            // These sixteen pages become local 6..21, which the writer maps back with the same
            // base 50 and stride 16.
            for(int i = secondBatchPage; i < secondBatchPage + SECOND_PAGES_BATCH; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }

            //negation
            for(int i = 0; i < 10; i++) data.Add(new byte[22]);

            //additional
            int negationsStartPage = 130 + objNum * 2;
            // The two extra pages become local 32..33, after the ten blank pages at local 22..31.
            for(int i = negationsStartPage; i < negationsStartPage + DUPLICATIONS_NEGATIONS_PAGES; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }

            return data;
        }
        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(SOLVATIX_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            if (!(obj.Parent is SC16_MLG)) throw new ArgumentException("Given ConfigurationObject's parent is not SC16");

            List<byte[]> bytes = obj.Translate();
            List<PageInfo> infos = WriterUtils.GetChanges(obj, bytes).ToList();

            // These basis updates stay in place even if a later write fails.
            foreach (PageInfo info in infos) {
                // Pages that are never written back are updated in the basis here; written pages
                // are refreshed only after their write succeeds.
                if ((info.PageNum >= 2 && info.PageNum <= 21) || (info.PageNum >= 32 && info.PageNum <= 33)) continue;
                obj.Basis[info.PageNum] = info.Data; //temp
            }

            // Must match the index the reader used, or logic and extra pages land in another
            // sibling's slot.
            IEnumerable<SOLVATIX_Model> maiModels = obj.Parent.FindChildrenOfType<SOLVATIX_Model>();
            int objNum = maiModels.IndexOf(obj);

            PageInfo[] inputInfos = infos.FindAll(x => x.PageNum >= 2 && x.PageNum <= 5).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();
            // Local pages 22..31 are never written back.
            PageInfo[] sixToTwentyOneInfos = infos.FindAll(x => x.PageNum >= 6 && x.PageNum <= 21).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();
            PageInfo[] thirtyTwoThirtyThreePageInfos = infos.FindAll(x => x.PageNum >= 32 && x.PageNum <= 33).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();

            // Total is the count of changed pages in the three written ranges; with none changed,
            // nothing is written and the method returns true.
            observer.ResetToConfig(inputInfos.Length + sixToTwentyOneInfos.Length + thirtyTwoThirtyThreePageInfos.Length);
            foreach (PageInfo info in inputInfos) {
                int originalPage = info.PageNum;
                info.PageNum -= 2;
                // Local page p goes to p - 2 + 6 + 4 * OrderNum.
                info.PageNum += obj.OrderNum * 4 + 6;
                bool success = await client.WritePage(obj, ct, info);
                if (!success) return false;
                obj.Basis[originalPage] = info.Data; //refresh
                observer.Increment(1);
            }

            // Logic is written only after every configuration page succeeded, so a configuration
            // failure leaves the logic and extra slots untouched.
            foreach (PageInfo info in sixToTwentyOneInfos) {
                int originalPage = info.PageNum;
                info.PageNum -= 6;
                // Local page p goes to p - 6 + 50 + 16 * objNum; page 6 of objNum 1 goes to 66.
                info.PageNum += 50 + objNum * 16;
                bool success = await client.WritePage(obj, ct, info);
                if (!success) return false;
                obj.Basis[originalPage] = info.Data; //refresh
                observer.Increment(1);
            }

            // Page 33 of objNum 3 goes to 33 - 32 + 130 + 6 = 137.
            foreach (PageInfo info in thirtyTwoThirtyThreePageInfos) {
                int originalPage = info.PageNum;
                info.PageNum -= 32;
                // Local page p goes to p - 32 + 130 + 2 * objNum.
                info.PageNum += 130 + objNum * 2;
                bool success = await client.WritePage(obj, ct, info);
                // Any failure ends the write with no rollback of earlier pages.
                if (!success) return false;
                obj.Basis[originalPage] = info.Data; //refresh
                observer.Increment(1);
            }

            return true;
        }
        #endregion
    }
}
