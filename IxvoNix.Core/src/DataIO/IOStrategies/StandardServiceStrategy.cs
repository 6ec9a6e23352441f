/*
 * Runs service orders around configuration transfers. Reset and PostWrite each send a frame with a
 * 22-byte zero payload and argument 0x00 through Write. PreFetch, PostFetch and PreWrite do
 * nothing and return an already completed task.
 */
#region Using Directives

using Common.Library;

using IxvoNix.Connect.Enums;
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.Interfaces;

using System.Threading;
using System.Threading.Tasks;

#endregion

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class StandardServiceStrategy : IService
    {
        public async Task Reset(ConfigurationObject confObj, CancellationToken ct)
        {
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Sending reset order ( 0x8C, 0x00)");
            var order = confObj.Connection.CreateFrame(new byte[22], ORDER_TYPE.RESET, 0x00);
            await Write(order, confObj.Connection, ct);
        }

        public async Task PostWrite(ConfigurationObject confObj, CancellationToken ct)
        {
            Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Sending write flash instruction ( 0x8F, 0x00)");
            var order = confObj.Connection.CreateFrame(new byte[22], ORDER_TYPE.WRITE_FLASH, 0x00);
            await Write(order, confObj.Connection, ct);
        }

        public Task PostFetch(ConfigurationObject confObj, CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        public Task PreFetch(ConfigurationObject confObj, CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        public Task PreWrite(ConfigurationObject confObj, CancellationToken ct)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends the order with a retry count of 3 and only logs the outcome. A missing
        /// confirmation is logged as an error but is not thrown or returned to the caller, so Reset
        /// and PostWrite complete either way.
        /// </summary>
        private async Task Write(byte[] order, DeviceConnection connection, CancellationToken ct)
        {
            if (await connection.ExchangeWriteAsync(order, TALMERENUtils.IsConfirmationFrame, ct, 3))
            {
                Reporter.Log(this, LOG_ENTRY_TYPE.INFO, "Service order written succesfully");
            }
            else
            {
                Reporter.Log(this, LOG_ENTRY_TYPE.ERROR, "Could not write service order, did not get confirmation");
            }
        }
    }
}
