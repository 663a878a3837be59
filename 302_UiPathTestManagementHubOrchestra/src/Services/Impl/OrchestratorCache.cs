using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

/// <summary>
/// Keeps, for the life of the process, the licence status of each tenant and whether the
/// automation server takes service-to-service calls. A value is fetched the first time it is asked
/// for; a failed fetch caches nothing.
/// </summary>
public class OrchestratorCache : IOrchestratorCache
{
    private readonly ConcurrentDictionary<Guid, bool> _licenseStatus = new();
    private bool? _isS2SEnabled;

    public async ValueTask<bool> GetLicenseStatus(Guid? tenantKey, Func<Task<bool>> fetchValue)
    {
        var key = tenantKey ?? Guid.Empty;
        if (_licenseStatus.TryGetValue(key, out var status))
        {
            return status;
        }

        status = await fetchValue();
        _licenseStatus[key] = status;
        return status;
    }

    public async ValueTask<bool> IsS2SEnabledAsync(Func<Task<bool>> fetchValue)
    {
        _isS2SEnabled ??= await fetchValue();
        return _isS2SEnabled.Value;
    }
}
