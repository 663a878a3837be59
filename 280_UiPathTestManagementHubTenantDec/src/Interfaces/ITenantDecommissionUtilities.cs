/*
 * Groups the dependencies a processor needs, including SQL access, configuration, a scope factory,
 * and the job and log services.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;

    using UiPath.TestManagementHub.Common.Configurations;
    using UiPath.TestManagementHub.Common.Services;

    /// <summary>
    /// Covariant, so utilities for a derived processor type convert to those for its base type.
    /// </summary>
    public interface ITenantDecommissionUtilities<out TProcessor>
    {
        ISqlHelper<int> SqlHelper { get; }
        ILogger<TProcessor> Logger { get; }
        IServiceScopeFactory ServiceScopeFactory { get; }
        TenantDecommissionConfiguration TenantDecommissionConfiguration { get; }
        ITenantDecommissionJobService TenantDecommissionJobService { get; }
        ITenantDecommissionLogService TenantDecommissionLogService { get; }
    }
}
