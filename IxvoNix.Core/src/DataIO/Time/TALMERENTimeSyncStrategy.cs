/*
 * Reads and sets a device clock through the connection's own frame format. Fetch sends a TIME
 * question, parses the relevant slice of the reply and stores it on obj. Set sends the current
 * local time as a TIME order and waits for a confirmation frame. Both methods are virtual so that
 * device variants can replace either one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core.ConcreteModels.MLG;

namespace IxvoNix.Core.DataIO.Time
{
    public class TALMERENTimeSyncStrategy : ITimeStrategy
    {
        public virtual async Task<bool> FetchTimeAsync(MLGBase obj, CancellationToken ct)
        {
            var createQuestion = obj.Connection.CreateFrame(null, QUESTION_TYPE.TIME, 0);
            var readTime = await obj.Connection.ExchangeReadAsync(createQuestion, REQUEST_TYPE.READ, ct, 3);
            // A reply that cannot be parsed gives null, which stores MinValue and returns false.
            DateTime? time = TALMERENUtils.ParseTALMERENTime(TALMERENUtils.GetActualData(readTime, 6, 22));
            obj.Time = time ?? DateTime.MinValue;
            return time.HasValue;
        }

        public virtual async Task<bool> SetTimeAsync(MLGBase obj, CancellationToken ct)
        {
            // Uses local time, unlike the Modbus strategy, which writes UTC.
            var talmerenTime = TALMERENUtils.ParseTalmerenDateTime(DateTime.Now);
            var setTime = obj.Connection.CreateFrame(talmerenTime, ORDER_TYPE.TIME, 0);
            return await obj.Connection.ExchangeWriteAsync(setTime, TALMERENUtils.IsConfirmationFrame, ct, 3);
        }
    }
}
