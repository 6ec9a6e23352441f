/*
 * Exposes a read-only list of input-output bindings for tracks.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.MLG.CZAZNT.Models.SafetyModules.Interfaces
{
    public interface IHasTrackBindings
    {
        IReadOnlyList<InputOutputBinding> TrackBindings { get; }
    }
}
