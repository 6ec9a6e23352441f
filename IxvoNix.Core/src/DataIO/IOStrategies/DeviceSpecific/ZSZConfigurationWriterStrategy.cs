/*
 * Writes back only the changed pages of a ZSZ configuration, in three groups. Page numbers are
 * list indexes 0–159 in the fetcher's layout, shifted to the device's block numbers before
 * sending. The stored basis is updated after each page the device accepts. A failed page ends its
 * own group, but later groups are still attempted, and the result is true only if all three groups
 * succeeded.
 */
using IxvoNix.Core.ConcreteModels.MLG.ZSZ;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies.DeviceSpecific
{
    public class ZSZConfigurationWriterStrategy : MultiprocessorDeviceConfigurationWriter
    {
        /// <summary>
        /// Half-open ranges: 152–159 is IEC, 105–151 WSM and 0–104 general. A page numbered 160 or
        /// above matches none and is not written.
        /// </summary>
        private Func<PageInfo, bool> IsIecConfigurationPage => (x) => x.PageNum >= 152 && x.PageNum < 160;
        private Func<PageInfo, bool> IsWsmConfigurationPage => (x) => x.PageNum >= 105 && x.PageNum < 152;
        private Func<PageInfo, bool> IsGeneralConfigurationPage => (x) => x.PageNum >= 0 && x.PageNum < 105;

        public override async Task<bool> WriteAllConfigurationAsync(ConfigurationObject obj, CancellationToken ct, IProgressObserver observer)
        {
            if (!(obj is ZSZ_MLG)) throw new ArgumentException($"{nameof(ZSZConfigurationWriterStrategy)} supports only module of type ZSZ_MLG ");

            ct.ThrowIfCancellationRequested();

            List<PageInfo> changedData = WriterUtils.GetChanges(obj, obj.Translate()).ToList();
            observer.ResetToConfig(changedData.Count);

            int generalConfigPagesOffset = 0x00;
            // Offset 0 means general page n is written to block n.
            bool generalConfigWriteSuccess = await WriteConfigurationChanges(obj, observer, 
                changes: changedData.Where(IsGeneralConfigurationPage), 
                offset: generalConfigPagesOffset, 
                ct);

            // 0x47 = 71 moves page 105 to block 176 and page 151 to block 222.
            int wsmConfigPagesOffset = 0x47;
            bool wsmConfigWriteSuccess = await WriteConfigurationChanges(obj, observer, 
                changes: changedData.Where(IsWsmConfigurationPage), 
                offset: wsmConfigPagesOffset, 
                ct);

            // 0x58 = 88 moves page 152 to block 240 and page 159 to block 247.
            int iecConfigPagesOffset = 0x58;
            bool iecConfigWriteSuccess = await WriteConfigurationChanges(obj, observer, 
                changes: changedData.Where(IsIecConfigurationPage), 
                offset: iecConfigPagesOffset, 
                ct);

            return generalConfigWriteSuccess && wsmConfigWriteSuccess && iecConfigWriteSuccess;
        }

        private async Task<bool> WriteConfigurationChanges(ConfigurationObject obj, IProgressObserver observer, IEnumerable<PageInfo> changes, int offset, CancellationToken ct)
        {
            foreach (PageInfo page in changes)
            {
                int originalPageNum = page.PageNum;
                // The page object itself is shifted. The Where filters run lazily over the same
                // list, and shifted WSM and IEC pages (176 and up) fall outside every range, so no
                // later group picks them up again.
                page.PageNum += offset;
                bool write = await WriteConfigurationHalfBlock(obj, page, ct);
                if (!write) return false;
                // The basis is indexed by the unshifted page number and changes only after a
                // successful write, so a failed page keeps its old data.
                obj.Basis[originalPageNum] = page.Data;
                observer.Increment(1);
            }
            return true;
        }
    }
}
