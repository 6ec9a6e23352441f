using Common.Library;
using IxvoNix.Core.DataIO;
using IxvoNix.Core.DataIO.Connection;
using System;
using System.Threading.Tasks;
using IxvoNix.Connect.Enums;

namespace IxvoNix.Core.ConcreteModels.MLG.ZSZ.Modules
{
    /// <summary>
    /// A class that provides public facing state change service for Solvatix module.
    /// </summary>
    public class ZSZManualExcitementController
    {
        /// <summary>
        /// The offset in configuration pages to exc pages zsz for first Solvatix module.
        /// </summary>
        private const int FIRST_EXC_CONFIG_PAGE = 141;
        /// <summary>
        /// The number of pages for Solvatix module in configuration.
        /// </summary>
        private const int EXC_CONFIG_PAGES_SPAN = 16;
        /// <summary>
        /// Value sent to ZSZ when requesting to open a track.
        /// </summary>
        private const byte EXC_OPEN_VALUE = 0x55;
        /// <summary>
        /// Value sent to ZSZ when requesting to close a track.
        /// </summary>
        private const byte EXC_CLOSE_VALUE = 0xAA;
        /// <summary>
        /// Value sent to ZSZ when requesting to clear track excitement state.
        /// </summary>
        private const byte EXC_NEUTRAL_VALUE = 0xFF;
        /// <summary>
        /// The target Solvatix module.
        /// </summary>
        private readonly ZSZ_SOLVATIX_Model _target;
        /// <summary>
        /// Ctor initializes <see cref="_target"/> with <paramref name="target"/>.
        /// </summary>
        /// <param name="target"></param>
        /// <exception cref="ArgumentException">Thrown when <paramref name="target"/> is null.</exception>
        public ZSZManualExcitementController(ZSZ_SOLVATIX_Model target)
        {
            // Only the target is checked here; Parent is read later when the page is resolved.
            if (target == null)
            {
                throw new ArgumentException("Invalid state, target or target parent is null");
            }
            _target = target;
        }

        /// <summary>
        /// Sends configuration to write request to ZSZ to set track state to opened.
        /// </summary>
        /// <param name="trackNum">A track that will be set to opened state.</param>
        /// <returns>A bool whether the request has succeeded or not.</returns>
        public async Task<bool> RequestOpenAsync(int trackNum)
        {
            try
            {
                // Every exception from reading, framing or sending is reported as false instead of
                // being rethrown.
                return await TryWriteStateToTrack(trackNum, EXC_OPEN_VALUE);
            }
            catch (Exception exc)
            {
                Reporter.LogError("Failed to manually change ZSZ Solvatix state to opened", exc);
                return false;
            }
        }

        /// <summary>
        /// Sends configuration to write request to ZSZ to set track state to closed.
        /// </summary>
        /// <param name="trackNum">A track that will be set to closed state.</param>
        /// <returns>A bool whether the request has succeeded or not.</returns>
        public async Task<bool> RequestCloseAsync(int trackNum)
        {
            try
            {
                return await TryWriteStateToTrack(trackNum, EXC_CLOSE_VALUE);
            }
            catch (Exception exc)
            {
                Reporter.LogError("Failed to manually change ZSZ Solvatix state to closed", exc);
                return false;
            }
        }

        /// <summary>
        /// Sends configuration to write request to ZSZ to set track state to neutral.
        /// </summary>
        /// <param name="trackNum">A track that will be set to neutral state.</param>
        /// <returns>A bool whether the request has succeeded or not.</returns>
        public async Task<bool> RequestClearAsync(int trackNum)
        {
            try
            {
                return await TryWriteStateToTrack(trackNum, EXC_NEUTRAL_VALUE);
            }
            catch (Exception exc)
            {
                Reporter.LogError("Failed to manually change ZSZ Solvatix state to cleared", exc);
                return false;
            }
        }

        /// <summary>
        /// Fetches current configuration page to change target track data and sends request to ZSZ to change track state.
        /// </summary>
        /// <param name="trackNum">Number of the track that will be asked to change state (1 based).</param>
        /// <param name="targetValue">Byte value to be set as data for the track in the config page.</param>
        /// <returns></returns>
        private async Task<bool> TryWriteStateToTrack(int trackNum, byte targetValue)
        {
            // The page is read back first so that only the target track's byte changes and the
            // other tracks keep whatever state the device currently holds.
            byte targetPage = ResolveTargetConfigurationPage(_target);
            byte[] configurationPage = await FetchCurrentConfigurationPage(_target.Connection, targetPage);
            // Each track owns two bytes in the page, and byte 0 and 1 precede them, so track 1
            // writes index 2 and track 8 writes index 16. TrackNum is not range-checked; 0 gives
            // index 0, and values past the page length throw, which the public callers turn into
            // false.
            configurationPage[(2 * (trackNum - 1)) + 2] = targetValue;
            byte[] requestFrame = _target.Connection.CreateFrame(configurationPage, ORDER_TYPE.CONFIGURATION, targetPage);
            // If the device refuses or the exchange fails, false is returned and the local copy of
            // the page is simply dropped.
            bool isSuccess = await SendRequest(_target, requestFrame);
            return isSuccess;
        }

        /// <summary>
        /// Asks device if currently ready to receive write request and asynchronously sends request frame to the target Solvatix module.
        /// </summary>
        /// <param name="target">The target ZSZ Solvatix module.</param>
        /// <param name="requestFrame">The created exchange request frame for writing tracks state change.</param>
        /// <returns>A bool value representing success of the exchange operation.</returns>
        private async Task<bool> SendRequest(ZSZ_SOLVATIX_Model target, byte[] requestFrame)
        {
            // Writing is skipped when the device reports it cannot accept writes, so the caller
            // gets false without any frame being sent.
            bool isAbleToReceive = await target.CanWrite();
            if (!isAbleToReceive)
            {
                return false;
            }
            bool isSuccess = await target.Connection.ExchangeWriteAsync(requestFrame, TALMERENUtils.IsConfirmationFrame);
            return isSuccess;
        }

        /// <summary>
        /// Sends requests for reading configuration page and awaits for response, which is subsequently returned as its actual data.
        /// </summary>
        /// <param name="connection">The connection of the target module.</param>
        /// <param name="targetPage">The page number in ZSZ that we wish to read.</param>
        /// <returns>The actual data on <paramref name="targetPage"/> in ZSZ.</returns>
        /// <exception cref="ArgumentException">Thrown when response data is null.</exception>
        private async Task<byte[]> FetchCurrentConfigurationPage(DeviceConnection connection, int targetPage)
        {
            byte[] readSpecificPageFrame = connection.CreateFrame(null, QUESTION_TYPE.CONFIGURATION, (byte)targetPage);
            byte[] result = await connection.ExchangeReadAsync(readSpecificPageFrame, REQUEST_TYPE.READ_VIRT);
            // A null response is turned into an exception, which the public Request methods catch,
            // log and report as false.
            if (result == null)
            {
                throw new ArgumentException("Failed to fetch configuration page from ZSZ.");
            }
            // Only the data part of the response is kept; the 6 and 22 arguments are fixed to this
            // response layout and must change together with it.
            byte[] configurationPage = result.GetActualData(6, 22);
            return configurationPage;
        }

        /// <summary>
        /// Finds the targeted exc config page of the target Solvatix module in the appropriate ZSZ.
        /// </summary>
        /// <param name="target">The targeted Solvatix module for configuration page number calculation.</param>
        /// <returns>The configuration page number of the targeted Solvatix module within ZSZ.</returns>
        private static byte ResolveTargetConfigurationPage(ZSZ_SOLVATIX_Model target)
        {
            // The page depends on this module's position among its Solvatix siblings, not on its ID, so
            // reordering the parent's children changes which device pages are written.
            int excModuleIndex = target.Parent.FindChildrenOfType<ZSZ_SOLVATIX_Model>().IndexOf(target);
            // Example: the third Solvatix module has index 2 and uses page 141 + 2 * 16 = 173. If the
            // module is not found, the index is -1 and the page becomes 125. The byte cast wraps
            // once the index reaches 8.
            byte targetPage = (byte)(FIRST_EXC_CONFIG_PAGE + (excModuleIndex * EXC_CONFIG_PAGES_SPAN));
            return targetPage;
        }
    }
}
