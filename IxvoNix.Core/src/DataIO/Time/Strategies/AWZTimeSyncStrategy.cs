/*
 * Keeps the inherited fetch and replaces only setting the time. It converts the current local time
 * with TALMERENUtils, sends it as a TIME order frame, and succeeds only when a reply passes the
 * confirmation check.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.Time.Strategies
{
    public class AWZTimeSyncStrategy : TALMERENTimeSyncStrategy
    {
        public override async Task<bool> SetTimeAsync(MLGBase obj, CancellationToken ct)
        {
            var talmerenTime = TALMERENUtils.ParseTalmerenDateTime(DateTime.Now);
            var setTime = obj.Connection.CreateFrame(talmerenTime, ORDER_TYPE.TIME, 0);
            return await obj.Connection.ExchangeWriteAsync(setTime, TALMERENUtils.IsConfirmationFrame, ct, 3);
        }
    }
}
