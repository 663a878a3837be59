/*
 * Base for the delete processors. It keeps one utilities bundle and exposes its logger, scope
 * factory, log service and job service as short protected properties, so subclasses do not repeat
 * the lookups.
 */
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.TenantDecommission.DeleteProcessors;

public abstract class TenantDecommissionProcessorBase<TProcessor>(ITenantDecommissionUtilities<TProcessor> tenantDecommissionUtilities)
{
    /// <summary>
    /// Each subclass supplies this name. It is used in log messages and as ProcessorName in
    /// decommission log entries.
    /// </summary>
    protected abstract string DecommissionStepName { get; }

    /// <summary>
    /// The getters below read through this property, so replacing it changes all of them together.
    /// </summary>
    protected ITenantDecommissionUtilities<TProcessor> TenantDecommissionUtilities { get; set; } = tenantDecommissionUtilities;

    protected ILogger<TProcessor> Logger => TenantDecommissionUtilities.Logger;
    protected IServiceScopeFactory ServiceScopeFactory => TenantDecommissionUtilities.ServiceScopeFactory;
    protected ITenantDecommissionLogService TenantDecommissionLogService => TenantDecommissionUtilities.TenantDecommissionLogService;
    protected ITenantDecommissionJobService TenantDecommissionJobService => TenantDecommissionUtilities.TenantDecommissionJobService;
}
