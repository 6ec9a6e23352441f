/*
 * State changer returned for SC16_MLG devices; both overloads throw NotSupportedException, so any
 * relay change requested through it fails when it is called.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Concrete.Service.Models.TestStrategies.SC64.GeneralTest.Services
{
    public class VirtualModulesStateChanger : IStateChangerService
    {
        public Task<bool> Change(IEnumerable<TrackSignal> tracks, bool targetState)
        {
            throw new NotSupportedException();
        }

        public Task<bool> Change(TrackSignal track, bool targetState)
        {
            throw new NotSupportedException();
        }
    }
}
