/*
 * Asynchronously drives one track signal, or several, to a target boolean state and returns
 * whether this succeeded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest.Services
{
    public interface IStateChangerService
    {
        Task<bool> Change(TrackSignal track, bool targetState);
        Task<bool> Change(IEnumerable<TrackSignal> tracks, bool targetState);
    }
}
