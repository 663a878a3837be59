/*
 * Bundles the services every delete processor needs into one injectable object. The generic
 * parameter gives each processor a logger under its own category, and the configuration options
 * are unwrapped once when the object is built.
 */
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.TestManagementHub.TenantDecommission.DeleteProcessors
{
    public class TenantDecommissionUtilities<TProcessor> : ITenantDecommissionUtilities<TProcessor>
    {
        /// <summary>
        /// Assigns all six properties in one tuple assignment. The options wrapper is replaced by
        /// its Value, so the configuration is read once here.
        /// </summary>
        public TenantDecommissionUtilities(ILogger<TProcessor> logger,
            IOptions<TenantDecommissionConfiguration> tenantDecommissionConfiguration,
            IServiceScopeFactory serviceScopeFactory,
            ITenantDecommissionJobService jobService,
            ITenantDecommissionLogService logService,
            ISqlHelper<int> sqlHelper)
            => (Logger, TenantDecommissionConfiguration, ServiceScopeFactory, TenantDecommissionJobService, TenantDecommissionLogService, SqlHelper)
            = (logger, tenantDecommissionConfiguration.Value, serviceScopeFactory, jobService, logService, sqlHelper);

        /// <summary>
        /// The delete-entry processor uses this helper to run raw SQL statements.
        /// </summary>
        public ISqlHelper<int> SqlHelper { get; }
        public ILogger<TProcessor> Logger { get; }
        public IServiceScopeFactory ServiceScopeFactory { get; }
        public TenantDecommissionConfiguration TenantDecommissionConfiguration { get; }
        public ITenantDecommissionJobService TenantDecommissionJobService { get; }
        public ITenantDecommissionLogService TenantDecommissionLogService { get; }
    }
}
