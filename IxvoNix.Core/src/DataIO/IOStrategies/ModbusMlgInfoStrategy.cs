/*
 * Refreshes device info. Program versions are fetched only when at least one child still has
 * DateTime.MinValue as its version, and the time is fetched on every call. Writing does nothing.
 */
using IxvoNix.Core.ConcreteModels.MLG;
using IxvoNix.Core.DataIO.Interfaces;
using IxvoNix.Core.DataIO.IOTasks;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.Core.DataIO.IOStrategies
{
    public class ModbusMlgInfoStrategy : IInfoStrategy
    {
        public async Task FetchAsync(MLGBase obj, CancellationToken ct)
        {
            if (obj.Children.Any(x => DateTime.Compare(x.ProgramVersion, DateTime.MinValue) == 0))
            {
                await Tasks.FetchProgramVersions(obj, ct);
            }

            await obj.TimeStrategy.FetchTimeAsync(obj, ct);
        }

        public Task WriteAsync(MLGBase obj, CancellationToken ct)
        {
            return Task.CompletedTask;
        }
    }
}
