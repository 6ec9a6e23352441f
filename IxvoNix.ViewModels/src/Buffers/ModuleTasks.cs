/*
 * Pulls fresh buffer pages from a module's active observers, one after another, and hands each
 * result to that observer. For buffer observers, the same result also goes to every virtual child
 * module. TryReadBuffers is the outer entry point and logs any failure. ReadBuffers does the work
 * and lets every exception except cancellation escape, so one failing observer ends the pass for
 * all observers after it.
 */
using IxvoNix.Core;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvoNix.ViewModels.Buffers
{
    public static class ModuleTasks
    {

        static readonly Func<ModuleBaseViewModel, bool> isVirtualModule = x => x.ConfObj.IsVirtual;
        /// <summary>
        /// Count is tested first so a module without children skips the Any scan; an empty list
        /// would give false either way.
        /// </summary>
        static readonly Func<ModuleBaseViewModel, bool> hasVirtualChildren = x => x.Children.Count > 0 && x.Children.Any(y => y.ConfObj.IsVirtual);

        public static async Task TryReadBuffers(ModuleBaseViewModel module, CancellationToken ct)
        {
            try
            {
                await ReadBuffers(module, ct);
            }
            catch (Exception e)
            {
                Reporter.LogError("Exception in method ReadBuffers", e);
            }
        }

        /// <summary>
        /// Gets new buffer data from connected modules and pass it to track data observers.
        /// </summary>
        /// <param name="module"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static async Task ReadBuffers(ModuleBaseViewModel module, CancellationToken ct)
        {
            var managers = module.GetComponents<IObserver>();

            foreach (IObserver bufferManager in managers)
            {
                if (bufferManager.IsActive)
                {
                    // Checked before each awaited read, so a cancellation stops the pass between
                    // observers without starting another request.
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    try
                    {
                        var data = await bufferManager.ObserveAsync(ct);

                        //handle responses in connected VMs
                        bufferManager.HandleData(data);

                        //handle responses in virtual VMs
                        if (hasVirtualChildren(module) && bufferManager is IBuffersObserver)
                        {
                            // Virtual children receive the very same data list that was read for
                            // the parent; a child without an IBuffersObserver component is skipped
                            // by the null-conditional call.
                            foreach (ModuleBaseViewModel virtualVm in module.Children.Where(isVirtualModule))
                            {
                                virtualVm.GetComponent<IBuffersObserver>()?.HandleData(data);
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
            }
        }
    }
}
