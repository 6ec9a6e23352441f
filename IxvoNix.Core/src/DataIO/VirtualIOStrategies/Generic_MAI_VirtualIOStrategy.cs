/*
 * Reads and writes one MAI module's pages through a virtual device, where each module owns a
 * four-page slot starting at device page 6, picked by its position among MAI siblings of the same
 * parent. Reading yields two blank 22-byte pages plus the four slot pages, so local pages 2..5
 * match device pages 6+4n..9+4n. Writing sends only changed local pages 2..5 into that slot, and
 * RestoreBasis puts back any Basis entries that were changed but not written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Common.Library;

using IxvoNix.Core.ConcreteModels.MAI;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies {
    public class Generic_MAI_VirtualIOStrategy : ModuleVirtualStrategy {
        #region Members
        private int NUMBER_OF_PAGES_TO_DOWNLOAD = 4;
        #endregion
        #region Override
        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if (client == null) throw new ArgumentNullException("client");
            if (obj.Type != typeof(MAI_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of MAI");

            observer.ResetToConfig(NUMBER_OF_PAGES_TO_DOWNLOAD);

            List<byte[]> data = new List<byte[]>() {
                new byte[22], //Page 0: header
                new byte[22] //Page 1: header
            };

            int loc = 6; //Page 2: module table

            // Slot index n is the position among MAI siblings, not OrderNum; e.g. n = 1 gives loc
            // = 10, so device pages 10..13 are fetched.
            int c = obj.Parent.FindChildrenOfType<MAI_Model>().IndexOf(obj);
            loc += c * 4;

            // Pages are appended in device order, so the fetched pages land at local indexes 2..5.
            for (int i = loc; i < loc + NUMBER_OF_PAGES_TO_DOWNLOAD; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }

            return data;
        }
        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if (obj.Type != typeof(MAI_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");

            List<byte[]> bytes = obj.Translate();
            List<PageInfo> infos = WriterUtils.GetChanges(obj, bytes).ToList();

            Dictionary<int, byte[]> previousBasis = new Dictionary<int, byte[]>();
            foreach (PageInfo info in infos) {
                // The changed data is copied into Basis before any write; pages that end up
                // unwritten get their previous Basis back before returning.
                previousBasis[info.PageNum] = obj.Basis[info.PageNum];
                obj.Basis[info.PageNum] = info.Data; //temp
            }

            IEnumerable<MAI_Model> maiModels = obj.Parent.FindChildrenOfType<MAI_Model>();
            int objNum = maiModels.IndexOf(obj);

            // The copies let PageNum be rewritten to device pages without touching the entries in
            // infos.
            PageInfo[] inputInfos = infos.FindAll(x => x.PageNum >= 2 && x.PageNum <= 5).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();
            observer.ResetToConfig(inputInfos.Length);
            foreach (PageInfo info in inputInfos) {
                int originalPage = info.PageNum;
                info.PageNum -= 2;
                // Local page p maps to p - 2 + 6 + 4n; e.g. page 3 of the module at index 1 goes
                // to device page 11.
                info.PageNum += 6 + objNum * 4;
                bool success = await client.WritePage(obj, ct, info);
                if (!success) {
                    RestoreBasis(obj, previousBasis);
                    return false;
                }
                obj.Basis[originalPage] = info.Data; //refresh
                // A written page drops out of previousBasis, so RestoreBasis leaves its new data
                // in place.
                previousBasis.Remove(originalPage);
                observer.Increment(1);
            }

            // Only changed pages outside 2..5 remain here, and they get their old Basis back.
            RestoreBasis(obj, previousBasis);
            return true;
        }
        #endregion
        private static void RestoreBasis(ConfigurationObject obj, Dictionary<int, byte[]> previousBasis) {
            foreach (KeyValuePair<int, byte[]> entry in previousBasis) {
                obj.Basis[entry.Key] = entry.Value;
            }
        }
    }
}
