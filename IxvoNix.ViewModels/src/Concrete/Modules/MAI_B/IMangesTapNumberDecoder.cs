/*
 * Lists what a tap number decoder uses: a device connection, the point-measuring source tracks,
 * and the tap-range decoder configuration.
 */
using IxvoNix.Core.DataIO.Connection;
using IxvoNix.Core.Interfaces;
using IxvoNix.ViewModels.Interfaces;
using System.Collections.Generic;

namespace IxvoNix.ViewModels.Concrete.Modules.MAI_B
{
    public interface IMangesTapNumberDecoder
    {
        DeviceConnection Connection { get; }
        IEnumerable<IMeasuresPointsTrack> SourceTracks { get; }
        IHasTapRangeDecoderConfiguration Configuration { get; }
    }
}
