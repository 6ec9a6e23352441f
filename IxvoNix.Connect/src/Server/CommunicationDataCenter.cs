using System.Collections.Generic;
using System.Threading.Tasks;
using IxvoNix.Connect.Mediums;
using IxvoNix.Connect.Models;

namespace IxvoNix.Connect.Server
{
    /// <summary>
    /// Routes every request to the task manager of its medium, so all users of one medium share
    /// one queue. A manager is created on the first request for its medium.
    /// </summary>
    internal static class CommunicationDataCenter
    {
        private static readonly Dictionary<IConnectionMedium, MediumTaskManager> _managers = new Dictionary<IConnectionMedium, MediumTaskManager>();

        internal static Task<Result> Submit(Request request)
        {
            MediumTaskManager manager;

            lock (_managers)
            {
                if (!_managers.TryGetValue(request.Medium, out manager))
                {
                    manager = new MediumTaskManager(request.Medium);
                    _managers.Add(request.Medium, manager);
                }
            }

            return manager.Submit(request);
        }
    }
}
