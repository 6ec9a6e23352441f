using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.DataIO;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Interfaces;

namespace IxvoNix.ViewModels.Buffers
{
    /// <summary>
    /// Polls the status buffers of a TALMEREN module: one BUFFERS question per page, pages 0 to
    /// Asks - 1, each answer's 22 data bytes kept as one buffer. The pages are handed to Strategy,
    /// which shows them in the module's view model. A front panel that sits inside its device
    /// (AskVirtual) is asked with the virtual-panel question, addressed as its parent.
    /// Seven consecutive failed polls mark the device faulty and stop the observer until Restart.
    /// </summary>
    public class BufferObserver : IBuffersObserver
    {
        /// <summary>
        /// Bit of the first LED in each LED byte of a panel front (standard fronts: 4).
        /// </summary>
        public enum PFFrontOffset
        {
            LEDM = 4
        }

        /// <summary>
        /// Bit of the first LED of the ATS3 built-in front: with an LCD only LEDs 5-8 of each group
        /// are fitted.
        /// </summary>
        public enum ATS3FrontOffset
        {
            Wihthout_LCD = 0,
            Wihth_LCD = 4
        }

        private const int MAX_BUFFER_FAULTS = 6;
        private const int DATA_START_INDEX = 6;
        private const int DATA_BYTES_IN_PAGE = 22;

        protected bool _active = true;
        protected bool _isFaulted;
        protected bool _isObserving;
        protected bool _isBlocked;
        protected int _faults;

        public bool IsActive => _active && !_isFaulted && !_isBlocked;
        public bool IsFaulted => _isFaulted;
        public bool IsObserving => _isObserving;
        public bool IsBlocked => _isBlocked;

        public ConfigurationObject ConfObj => Parent.ConfObj;
        public ModuleBaseViewModel Parent { get; set; }
        public ViewModelBase ViewModel { get; set; }

        public IBufferDataHandlerStrategy Strategy { get; set; }

        /// <summary>
        /// Number of buffer pages read in one poll.
        /// </summary>
        public int Asks { get; set; }
        public bool AskVirtual { get; set; }

        public BufferObserver(ModuleBaseViewModel viewModel, int numberOfAsks)
        {
            Parent = viewModel;
            ViewModel = viewModel;
            Asks = numberOfAsks;
        }

        /// <summary>
        /// Null when the device cannot be read or a page does not come; never a partial list.
        /// </summary>
        public virtual async Task<List<byte[]>> ObserveAsync(CancellationToken ct)
        {
            try
            {
                _isObserving = true;

                if (!await ConfObj.CanRead())
                {
                    return null;
                }

                var buffer = new List<byte[]>(Asks);
                var requestType = AskVirtual ? REQUEST_TYPE.READ_VIRT : REQUEST_TYPE.READ;

                for (var i = 0; i < Asks; i++)
                {
                    ct.ThrowIfCancellationRequested();

                    var data = await ConfObj.Connection.ExchangeReadAsync(ConstructAsk((byte)i), requestType, ct);
                    if (data == null)
                    {
                        return null;
                    }

                    buffer.Add(TALMERENUtils.GetActualData(data, DATA_START_INDEX, DATA_BYTES_IN_PAGE));
                }

                return buffer;
            }
            finally
            {
                _isObserving = false;
            }
        }

        /// <summary>
        /// Fewer pages than Asks count as one fault; a full read resets the count and goes to the
        /// strategy.
        /// </summary>
        public virtual void HandleData(List<byte[]> data)
        {
            if (data == null || data.Count < Asks)
            {
                _faults++;
                if (_faults > MAX_BUFFER_FAULTS)
                {
                    ConfObj.ChangeState(DEVICE_STATE.ERROR);
                    _isFaulted = true;
                }

                return;
            }

            _faults = 0;
            Strategy?.HandleData(data, Parent);
        }

        public void ToggleActive(bool isActive)
        {
            _active = isActive;
        }

        public void ToggleBlock(bool isBlocked)
        {
            _isBlocked = isBlocked;
        }

        public void Restart()
        {
            _faults = 0;
            _isFaulted = false;
        }

        /// <summary>
        /// The question for buffer page askNum of this module.
        /// </summary>
        protected byte[] ConstructAsk(byte askNum)
        {
            if (AskVirtual && ConfObj.Parent?.Connection != null)
            {
                return ConfObj.Parent.Connection.CreateFrame(null, QUESTION_TYPE.VIRT_MLC_BUFFERS, askNum);
            }

            return ConfObj.Connection.CreateFrame(null, QUESTION_TYPE.BUFFERS, askNum);
        }
    }
}
