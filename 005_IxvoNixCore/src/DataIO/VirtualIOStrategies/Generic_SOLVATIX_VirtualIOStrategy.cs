using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using IxvoNix.Core.ConcreteModels.SOLVATIX;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies {
    /// <summary>
    /// Maps an SOLVATIX module's local pages 2..5 onto a four-page slot chosen by its OrderNum, as
    /// the generic MWE strategy does; the other local pages are left blank.
    /// </summary>
    [Obsolete]
    public class Generic_SOLVATIX_VirtualIOStrategy : ModuleVirtualStrategy {
        #region Members
        private int NUMBER_OF_PAGES_TO_DOWNLOAD = 4;
        private int NUMBER_OF_TRAILING_PAGES = 28;
        #endregion
        #region Override
        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(SOLVATIX_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");

            observer.ResetToConfig(NUMBER_OF_PAGES_TO_DOWNLOAD);

            //pages of copied data
            List<byte[]> data = new List<byte[]>();

            //page 0 and 1 not used
            data.Add(new byte[22]);
            data.Add(new byte[22]);

            //page 2 is part of module table, and object's number is offset
            int loc = 6 + obj.OrderNum * 4;

            for (int i = loc; i < loc + NUMBER_OF_PAGES_TO_DOWNLOAD; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }

            // Pads to the 34 local pages of the model (2 blank + 4 fetched + 28 blank).
            for (int i = 0; i < NUMBER_OF_TRAILING_PAGES; i++) {
                data.Add(new byte[22]);
            }

            return data;
        }
        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(SOLVATIX_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");

            List<byte[]> newBytes = obj.Translate();
            List<PageInfo> infos = WriterUtils.GetChanges(obj, newBytes).ToList();
            // Only local pages 2..5 are written; copies keep the renumbering off the change list.
            PageInfo[] inputInfos = infos.FindAll(x => x.PageNum >= 2 && x.PageNum <= 5).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();

            foreach (PageInfo info in inputInfos) {
                int originalPage = info.PageNum;
                // Local page p goes to p - 2 + 6 + 4 * OrderNum.
                info.PageNum += 4 + obj.OrderNum * 4;
                bool success = await client.WritePage(obj, ct, info);
                if (!success) return false;
                obj.Basis[originalPage] = info.Data; //refresh
                observer.Increment(1);
            }

            return true;
        }
        #endregion
    }
}
