/*
 * Overloads on client type: a virtual fetcher yields byte blocks and a virtual writer yields page
 * infos, both synchronously and with a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;

namespace IxvoNix.Core.DataIO.Interfaces
{
    public interface IVirtualIOStrategy
    {
        List<byte[]> ConstructConfiguration(VirtualDeviceConfigurationFetcher client, ConfigurationObject obj, CancellationToken ct);
        List<PageInfo> ConstructConfiguration(VirtualDeviceConfigurationWriter client, ConfigurationObject obj, CancellationToken ct);
    }
}
