/*
 * Clears BufferActive on every given track. The ATS3, AWZ and SC16 strategies call it when data is
 * null.
 */
using IxvoNix.ViewModels.Base;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Buffers.Common
{
    public static class BufferUtils
    {
        public static void Unset(List<TrackViewModelBase> tracks)
        {
            tracks.ForEach(t => { t.BufferActive = false; });
        }
    }
}
