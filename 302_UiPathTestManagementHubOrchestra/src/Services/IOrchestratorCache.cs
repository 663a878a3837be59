/*
 * Cached boolean lookups. Each takes a delegate that fetches the value when it is not cached;
 * license status is keyed by an optional tenant key.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface IOrchestratorCache
    {
        ValueTask<bool> GetLicenseStatus(Guid? tenantKey, Func<Task<bool>> fetchValue);
        ValueTask<bool> IsS2SEnabledAsync(Func<Task<bool>> fetchValue);
    }
}
