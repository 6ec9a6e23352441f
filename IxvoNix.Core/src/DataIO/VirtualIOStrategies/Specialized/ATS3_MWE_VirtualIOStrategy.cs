/*
 * Reads and writes an MWE module that sits under an ATS3 parent, whose slot is shifted past the
 * module plane counted by NumVirtualModules[2] on that parent. The device slot starts at 6 + 4 *
 * NumVirtualModules[2] + 4 * OrderNum. Reading returns two blank 22-byte pages, the four slot
 * pages and 18 blank pages, for 24 local pages. Writing maps changed local pages 2..5 into the
 * same slot and refreshes Basis after each accepted write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using IxvoNix.Core.ConcreteModels.MLG.ATS3;
using IxvoNix.Core.ConcreteModels.MWE;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies.Specialized {
    public class ATS3_MWE_VirtualIOStrategy : ModuleVirtualStrategy {
        #region Members
        private int NUMBER_OF_PAGES_TO_DOWNLOAD = 4;
        #endregion
        #region Override
        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            // The check uses is, so types derived from MWE_Model are accepted as well.
            if(!(obj is MWE_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");

            ATS3_MLG m;
            if((m = obj.Parent as ATS3_MLG) == null) throw new ArgumentException("Given ConfigurationObject's parent must be the type of ATS3");

            observer.ResetToConfig(NUMBER_OF_PAGES_TO_DOWNLOAD);

            //pages of copied data
            List<byte[]> data = new List<byte[]>() {
                new byte[22], //page 0 not used
                new byte[22] //page 1 not used
            };

            //page 2 is part of module table
            int loc = 6;
            //and also module plane for ATS3
            int offset_ATS3 = m.NumVirtualModules[2] * 4;
            // With NumVirtualModules[2] = 3 and OrderNum = 1, loc = 6 + 12 + 4 = 22, so device
            // pages 22..25 are fetched.
            loc += offset_ATS3;

            //and object's number is offset
            loc += obj.OrderNum * 4;

            for (int i = loc; i < loc + NUMBER_OF_PAGES_TO_DOWNLOAD; i++) {
                byte[] d = await client.FetchPage(obj, ct, i);
                data.Add(d);
                observer.Increment(1);
            }
            // Trailing blank pages pad the list to 24 local pages, the same layout the generic MWE
            // strategy builds.
            for (int i = 0; i < 18; i++) {
                data.Add(new byte[22]);
            }

            return data;
        }
        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(!(obj is MWE_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of SOLVATIX");
            
            ATS3_MLG m;

            if((m = obj.Parent as ATS3_MLG) == null) throw new ArgumentException("Given ConfigurationObject's parent must be the type of ATS3");

            List<byte[]> newBytes = obj.Translate();
            List<PageInfo> infos = WriterUtils.GetChanges(obj, newBytes).ToList();
            // Must match offset_ATS3 used when reading, or writes land in another module's slot.
            int shift = m.NumVirtualModules[2] * 4;
            PageInfo[] inputInfos = infos.FindAll(x => x.PageNum >= 2 && x.PageNum <= 5).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();
            
            observer.ResetToConfig(inputInfos.Length);
            foreach (PageInfo info in inputInfos) {
                int originalNum = info.PageNum;
                info.PageNum -= 2;
                // Local page 4 with shift 12 and OrderNum 1 goes to 4 - 2 + 6 + 12 + 4 = 24.
                info.PageNum += 6 + shift + obj.OrderNum * 4;
                bool success = await client.WritePage(obj, ct, info);
                // On failure, earlier pages are already written and refreshed; later ones are
                // skipped.
                if (!success) return false;
                obj.Basis[originalNum] = info.Data; //refresh
                observer.Increment(1);
            }

            return true;
        }
        #endregion
    }
}
