/*
 * Keeps an in-memory copy of maintenance state for request filters, refreshed on a timer by
 * TimedExecutionService. Each tick opens a DI scope and fetches all tenant states through
 * IMaintenanceQueryService. It folds them into a MaintenanceModeState, swaps the field reference
 * and passes the same snapshot to the optional background-task filter. Readers never wait on the
 * query, and until the first refresh completes they see maintenance switched off.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance;

public class MaintenanceStateCache : TimedExecutionService, IMaintenanceStateCache
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IMaintenanceAwareBackgroundTaskExecutionFilter _taskExecutionFilter;
    private MaintenanceModeState _maintenanceModeState = new MaintenanceModeState();

    /// <summary>
    /// Both time spans given to the base class are the same configured
    /// MaintenanceModeStateSyncIntervalSeconds value.
    /// </summary>
    public MaintenanceStateCache(IServiceScopeFactory scopeFactory,
        IOptions<MaintenanceModeConfiguration> maintenanceOptions,
        IMaintenanceAwareBackgroundTaskExecutionFilter tasksExecutionFilter,
        ILogger<MaintenanceStateCache> logger)
        : base(TimeSpan.FromSeconds(maintenanceOptions.Value.MaintenanceModeStateSyncIntervalSeconds),
            TimeSpan.FromSeconds(maintenanceOptions.Value.MaintenanceModeStateSyncIntervalSeconds),
            logger)
    {
        _scopeFactory = scopeFactory;
        // This is an optional dependency
        _taskExecutionFilter = tasksExecutionFilter;
    }

    /// <summary>
    /// Reads only the app-wide flag of the current snapshot. Per-tenant entries are ignored.
    /// </summary>
    public bool IsApplicationInMaintenance() => _maintenanceModeState.IsAppLevelMaintenanceEnabled;

    // Used to retrieve the state of all the running tenants that are in maintenance mode (if there are any).
    public MaintenanceModeState GetMaintenanceState() => _maintenanceModeState;

    public virtual async Task RefreshAsync()
    {
        // A new scope per refresh lets scoped services be resolved here and disposes them when the
        // refresh ends.
        using var scope = _scopeFactory.CreateScope();
        var maintenanceService = scope.ServiceProvider.GetRequiredService<IServiceProxy<IMaintenanceQueryService>>();

        // A duplicate TenantId makes ToDictionary throw. The refresh then fails before the
        // assignment below, so the previous snapshot stays in place.
        var stateMap = (await maintenanceService.Service.GetAllAsync())
            .ToDictionary(
                x => x.TenantId,
                x => x.State);

        // The Guid.Empty entry is read as the application-level state. App-wide maintenance is on
        // only if that entry exists and its state is not None.
        bool applicationMaintenance = stateMap.TryGetValue(Guid.Empty, out var state) && state.IsInMaintenanceMode();
        // Every returned key other than Guid.Empty goes into the tenant set. Unlike the
        // application entry, the per-tenant state value is not checked here.
        var tenantIds = stateMap.Keys.Where(x => x != Guid.Empty);

        // A single reference assignment means readers see either the whole old snapshot or the
        // whole new one. The lazy tenantIds query is enumerated here when the constructor copies
        // it into a HashSet.
        _maintenanceModeState = new MaintenanceModeState(applicationMaintenance, maintenanceActiveTenantKeys: tenantIds);

        // The filter may be null, in which case only the cache is updated.
        _taskExecutionFilter?.SetMaintenanceState(_maintenanceModeState);
    }

    /// <summary>
    /// Each timer tick runs one full refresh. RefreshAsync is public and virtual, so it can also be
    /// called directly.
    /// </summary>
    protected override async Task OnExecuteCallbackAsync(CancellationToken ct)
    {
        await RefreshAsync();
    }
}
