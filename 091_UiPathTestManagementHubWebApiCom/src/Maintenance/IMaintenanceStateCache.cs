using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance;

/// <summary>
/// Registered as a hosted service so the cached maintenance state is managed with the host's
/// lifetime.
/// </summary>
public interface IMaintenanceStateCache : IHostedService
{
    bool IsApplicationInMaintenance();

    MaintenanceModeState GetMaintenanceState();

    /// <summary>
    /// Refreshes the cached maintenance state that the synchronous getters return.
    /// </summary>
    Task RefreshAsync();

    /// <summary>
    /// Drops what the cache keeps for the current operation; the state of all tenants, refreshed
    /// on its own timer, is kept.
    /// </summary>
    void ResetCache()
    {
    }
}
