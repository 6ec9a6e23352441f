using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Common;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    /// <summary>
    /// Passes AWZ buffer frames to the segment display and reads switch counts from the first
    /// frame. Null data clears every track, and an empty list changes nothing.
    /// </summary>
    public class AWZBufferHandlerStrategy : IBufferDataHandlerStrategy
    {

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is AWZViewModel source))
            {
                return;
            }
            if (data == null)
            {
                BufferUtils.Unset(source.Tracks.Cast<TrackViewModelBase>().ToList());
                return;
            }
            if (data?.Count <= 0)
            {
                return;
            }

            // The segment display receives the whole list before the counters are read.
            source.SegmentDisplay.HandleData(data);
            // Bytes 1, 2 and 3 of the first frame hold the minute, hour and day counts, each as a
            // single byte.
            source.LastMinuteSwitches = data[0][1];
            source.LastHourSwitches = data[0][2];
            source.LastDaySwitches = data[0][3];
        }
    }
}
