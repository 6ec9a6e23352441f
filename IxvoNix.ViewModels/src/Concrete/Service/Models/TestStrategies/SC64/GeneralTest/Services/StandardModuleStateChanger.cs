/*
 * Switches relays on real MLG modules by sending order frames over each module's own connection. A
 * 22-byte payload is built with one bit per track, at byte 2 to induce or byte 3 to clear. The
 * connection wraps it into an INDUCE order frame, and ExchangeWriteAsync sends it and waits for a
 * confirmation frame. The multi-track overload groups tracks by parent view model, so each module
 * receives a single frame.
 */
using Common.Library;
using IxvoNix.Connect.Enums;
using IxvoNix.Core;
using IxvoNix.Core.ConcreteModels.MLG.Concrete;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest.Services
{

    /// <summary>
    /// implements the changing of relay state (induced when targetState is true, cleared when targetState is false) on an actual MLG module
    /// </summary>
    public class StandardModuleStateChanger : IStateChangerService
    {
        /// <summary>
        /// Byte indices inside the payload. The same INDUCE order type is used for both directions;
        /// which byte carries the bits decides whether relays are induced or cleared.
        /// </summary>
        private const int SEND_INDUCE_POSITION = 2;
        private const int SEND_CLEAR_POSITION = 3;

       // changes the parameters at once via one frame
        public async Task<bool> Change(TrackSignal track, bool targetState)
        {
            var position = (targetState == true) ? SEND_INDUCE_POSITION : SEND_CLEAR_POSITION;
            var targetModule = track.SOLVATIXTrack.ParentViewModel.ConfObj;
            var frame = CreateChangeRelayOrderFrame(targetModule, position, track);
            return await targetModule.Connection.ExchangeWriteAsync(frame, TALMERENUtils.IsConfirmationFrame);
        }
        // changes the parameters at once via one frame
        public async Task<bool> Change(IEnumerable<TrackSignal> tracks, bool targetState)
        {
            // Starts true, so an empty track list sends nothing and reports success; one
            // unconfirmed frame makes the result false, but the remaining modules are still sent
            // their frames.
            bool changeResult = true;
            var position = (targetState == true) ? SEND_INDUCE_POSITION : SEND_CLEAR_POSITION;
            foreach (var tracksGroup in GroupTracksByParentModule(tracks))
            {
                var targetModule = GetTargetModule(tracksGroup);
                var frame = CreateChangeRelayOrderFrame(targetModule, position, GetTargetTracksAddresses(tracksGroup));
                var result = await targetModule.Connection.ExchangeWriteAsync(frame, TALMERENUtils.IsConfirmationFrame);
                changeResult &= result;
            }

            return changeResult;
        }

        private byte[] CreateChangeRelayOrderFrame(ConfigurationObject targetModule, int position, IEnumerable<int> tracksAdresses)
        {
            var payload = new byte[22];
            foreach (var adress in tracksAdresses)
            {
                // Track addresses count from 1, so address 1 maps to bit 0; for tracks 1 and 4
                // with targetState true, bits 0 and 3 of payload[2] are marked.
                BitUtils.ToggleBit(ref payload[position], adress - 1, true);
            }
            return targetModule.Connection.CreateFrame(payload, ORDER_TYPE.INDUCE);
        }

        private byte[] CreateChangeRelayOrderFrame(ConfigurationObject targetModule, int position, TrackSignal track)
        {
            var payload = new byte[22];
            var trackAddress = track.SOLVATIXTrack.RepresentedTrack.Address;
            BitUtils.ToggleBit(ref payload[position], trackAddress - 1, true);
           
            return targetModule.Connection.CreateFrame(payload, ORDER_TYPE.INDUCE);
        }
        private static IEnumerable<int> GetTargetTracksAddresses(TrackSignal[] signals)
        {
            return signals.Select(x => (int)x.SOLVATIXTrack.RepresentedTrack.Address);
        }
        private static ConfigurationObject GetTargetModule(TrackSignal[] signals)
        {
            // GroupBy never yields an empty group, so First always has an element here.
            return signals.First().SOLVATIXTrack.ParentViewModel.ConfObj;
        }
    
        /// <summary>
        /// groups the tracks by the respective VMs their modules belongs to
        /// </summary>
        private IEnumerable<TrackSignal[]> GroupTracksByParentModule(IEnumerable<TrackSignal> tracks)
        {
            return tracks
                .GroupBy(x => x.SOLVATIXTrack.ParentViewModel, x => x, (key, g) => g.ToArray());
        }
    }
}
