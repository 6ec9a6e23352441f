using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using IxvoNix.Core.ConcreteModels.WSM;
using IxvoNix.Core.DataIO.Bases;
using IxvoNix.Core.DataIO.Progress;

namespace IxvoNix.Core.DataIO.VirtualIOStrategies {
    /// <summary>
    /// Maps a WSM module's single local page onto the first page of the four-page slot chosen by
    /// its OrderNum, as the generic MWE strategy places its slots.
    /// </summary>
    public class Generic_WSM_VirtualIOStrategy : ModuleVirtualStrategy {
        #region Override
        public override async Task<List<byte[]>> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(WSM_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of WSM");

            observer.ResetToConfig(1);

            //page 2 is part of module table, and object's number is offset
            int loc = 6 + obj.OrderNum * 4;
            byte[] data = await client.FetchPage(obj, ct, loc);
            observer.Increment(1);

            return new List<byte[]> { data };
        }
        public override async Task<bool> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, IProgressObserver observer, CancellationToken ct) {
            if(client == null) throw new ArgumentNullException("client");
            if(obj.Type != typeof(WSM_Model)) throw new ArgumentException("Given ConfigurationObject must be the type of WSM");

            List<byte[]> newBytes = obj.Translate();
            // Only local page 0 holds configuration; the rest are labels.
            PageInfo[] inputInfos = WriterUtils.GetChanges(obj, newBytes).Where(x => x.PageNum == 0).Select(x => new PageInfo(x.PageNum, x.Data)).ToArray();

            foreach (PageInfo info in inputInfos) {
                int originalPage = info.PageNum;
                info.PageNum = 6 + obj.OrderNum * 4;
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
