using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Buffers.Common;
using IxvoNix.ViewModels.Concrete.Modules.MLG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.ViewModels.Buffers.Strategies
{
    /// <summary>
    /// Works like the ATS3 handler: SC16 tracks 0 and 1 take BufferActive from byte 13 of the
    /// second frame. Null data clears every track, and an empty list changes nothing.
    /// </summary>
    public class SC16BufferHandlerStrategy : IBufferDataHandlerStrategy
    {
        private readonly int offset = 13;

        public void HandleData(List<byte[]> data, ModuleBaseViewModel client)
        {
            if (!(client is SC16ViewModel source))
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

            // At least two frames are needed. In the BitArray, index 0 is the lowest bit.
            var bits1 = new BitArray(new byte[1] { data[1][offset] });

            // A status byte of 0x02 sets only track 1, and 0x06 sets both.
            source.Tracks[0].BufferActive = bits1[2];
            source.Tracks[1].BufferActive = bits1[1];
        }
    }
}
