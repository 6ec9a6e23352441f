/*
 * Reads and writes an MWE-type module's pages through a virtual device, in a four-page slot at
 * device page 6 + 4 * OrderNum. Reading gives two blank 22-byte pages, the four slot pages, then
 * NumberOfTrailingPages blank pages, so local pages 2..5 match the slot; subclasses change
 * ModelType and the trailing count to reuse the same mapping. Writing sends only changed local
 * pages 2..5 and updates Basis for each page the device accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Library;

using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies {
    public class Generic_MWE_VirtualIOStrategy : ModuleVirtualStrategy {
        #region Members
        /// <summary>
        /// Sets both the progress total and how many consecutive device pages a read fetches.
        /// </summary>
        private int NUMBER_OF_PAGES_TO_DOWNLOAD = 4;
        /// <summary>The module model served, and the blank local pages after the fetched ones.</summary>
        protected virtual Type ModelType => typeof(MWE_Model);
        protected virtual int NumberOfTrailingPages => 18;
        #endregion
        #region Override
        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != ModelType) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");

            observer.ResetToConfig(NUMBER_OF_PAGES_TO_DOWNLOAD);

            //pages of copied data
            List<byte[]> data = new List<byte[]>();

            //page 0 and 1 not used
            data.Add(new byte[22]);
            data.Add(new byte[22]);

            //page 2 is part of module table
            int loc = 6;

            //and object's number is offset
            loc += obj.OrderNum * 4;

            for (int i = loc; i < loc + NUMBER_OF_PAGES_TO_DOWNLOAD; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }

            // Pads to the full page count of the model (MWE: 2 blank + 4 fetched + 18 blank).
            for (int i = 0; i < NumberOfTrailingPages; i++) {
                data.Add(new byte[22]);
            }

            return data;
        }
        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if (obj.Type != ModelType) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");

            List<byte[]> newBytes = obj.Translate();
            List<PageInfo> infos = WriterUtils.GetChanges(obj, newBytes).ToList();
            // Changes outside local pages 2..5 are never sent to the device.
            PageInfo[] inputInfos = infos.FindAll(x => x.PageNum >= 2 && x.PageNum <= 5).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();

            foreach (PageInfo info in inputInfos) {
                int originalPage = info.PageNum;
                info.PageNum -= 2;
                // Local page p goes to p - 2 + 6 + 4 * OrderNum; e.g. page 5 with OrderNum 1 lands
                // on device page 13.
                info.PageNum += 6 + obj.OrderNum * 4;
                bool success = await client.WritePage(obj, ct, info);
                // A failed write stops at once; pages written before it keep their refreshed Basis
                // entries.
                if (!success) return false;
                obj.Basis[originalPage] = info.Data; //refresh
                observer.Increment(1);
            }

            return true;
        }
        #endregion
    }
}
