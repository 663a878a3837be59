/*
 * Contracts for a per-tenant cache of robot commands keyed by robot key. One interface gives full
 * read, write and remove access. The other exposes only removal and clearing.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Microsoft.Extensions.Caching.Distributed;
using UiPath.Orchestrator.Core.BackgroundWorkers;
using UiPath.Orchestrator.Core.Model.Heartbeat;

namespace UiPath.Orchestrator.Core.Caching
{
    /// <summary>
    /// Every operation takes a tenant id alongside the key.
    /// </summary>
    public interface IHeartbeatInternalCommandCache
    {
        Task<InternalCachedRobotCommand> GetOrDefaultAsync(string robotKey, int tenantId);

        Task SetAsync(string robotKey, int tenantId, InternalCachedRobotCommand data);

        Task RemoveAsync(string[] keys, int tenantId);

        Task RemoveAsync(string key, int tenantId);

        Task ClearAsync(int tenantId);
    }

    /// <summary>
    /// Removal-only view for callers that must not read or write entries.
    /// </summary>
    public interface IHeartbeatCommandCacheRemove
    {
        Task RemoveAsync(string robotKey, int tenantId);

        Task RemoveAsync(string[] robotKeys, int tenantId);

        Task ClearAsync(int tenantId);
    }
}
