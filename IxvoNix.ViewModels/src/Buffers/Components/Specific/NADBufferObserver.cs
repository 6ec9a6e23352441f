/*
 * Reads a fixed number of buffer data pages from the connected device, one request per ask,
 * optionally after sending a latch order that must be confirmed. ObserveAsync checks read
 * permission, sends the latch when BuffersLatch is set, then collects the pages, returning null on
 * refusal, an unconfirmed latch or a missing response.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Buffers.Components.Specific
{
    public class NADBufferObserver : BufferObserver
    {
        private const int LatchEnableOrderType = 148;

        /// <summary>
        /// When true, the latch order is sent first and page requests are shifted by 16.
        /// </summary>
        public bool BuffersLatch { get; set; }

        public NADBufferObserver(Base.ModuleBaseViewModel viewModel, int numberOfAsks)
            : base(viewModel, numberOfAsks)
        {
        }

        public override async Task<List<byte[]>> ObserveAsync(CancellationToken ct)
        {
            try
            {
                // The flag is true only while the call runs; finally clears it even on
                // cancellation or exceptions.
                _isObserving = true;

                // Verifica se pode ler os dados
                if (!await ConfObj.CanRead()) return null;

                // Tenta ativar a trava dos buffers
                if (BuffersLatch && !await WriteLatchSetOrder(ct)) return null;

                // Lê os buffers
                return await ReadBuffersDataPages(ct);
            }
            finally
            {
                _isObserving = false;
            }
        }

        private Task<bool> WriteLatchSetOrder(CancellationToken ct)
        {
            // The order carries a zero-filled 22-byte payload; success requires the reply to pass
            // the confirmation-frame check.
            var order = ConfObj.Connection.CreateFrame(new byte[22], (ORDER_TYPE)LatchEnableOrderType);
            return ConfObj.Connection.ExchangeWriteAsync(order, TALMERENUtils.IsConfirmationFrame, ct);
        }

        private async Task<List<byte[]>> ReadBuffersDataPages(CancellationToken ct)
        {
            List<byte[]> buffer = new List<byte[]>(Asks);
            // Example: with the latch set, ask 0 is requested as index 16 and ask 1 as 17.
            int askOffset = BuffersLatch ? 16 : 0; //0x10

            for (byte i = 0; i < Asks; i++)
            {
                ct.ThrowIfCancellationRequested();

                var awRequest = ConstructAsk((byte)(i + askOffset));

                var data = await ConfObj.Connection.ExchangeReadAsync(awRequest, Core.DataIO.REQUEST_TYPE.READ, ct);

                // One missing response discards every page already read.
                if (data == null)
                    return null;

                // Pages are added in request order, so each list index matches its ask index.
                buffer.Add(TALMERENUtils.GetActualData(data, 6, 22));
            }

            return buffer;
        }
    }
}
