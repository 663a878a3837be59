using System;
using System.Threading.Tasks;

namespace UiPath.CVLocalServer;

using EndPointAddress = String;

/// <summary>
/// Hands out proxies to a CV host service and takes them back.
/// </summary>
abstract class HostClient
{
    /// <summary>
    /// A forced request starts a new host; the timeout (ms) bounds the wait for a started host.
    /// </summary>
    internal abstract Task<ServiceProxy> CreateServiceProxy(bool force, int timeout, EndPointAddress endPointName = null);

    internal abstract void ReleaseProxy(IHostService proxy);
}
