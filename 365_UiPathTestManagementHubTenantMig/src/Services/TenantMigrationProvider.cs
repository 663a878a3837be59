/*
 * Runs the tenant-side steps of a tenant migration: a compatibility checksum, a pre-maintenance
 * data move, peer property export, and scheduling of maintenance mode as a background task. A
 * source tenant's name and account fields are exported by GetPeerPropertiesAsync under the same
 * three keys that ExtractCreateTenantCmdFromRequest reads when a destination tenant must be
 * created. The pre-maintenance step validates the request, records the migration under its
 * correlation id, then loads the tenant (source) or loads or creates it (destination), and returns
 * a checksum of its identifiers. Compatibility and data-move failures come back as failure
 * responses, while the other two methods let exceptions propagate.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration.Utility;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TenantMigration.Abstractions;
using UiPath.TestManagementHub.TenantMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Enums;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Helpers;
using UiPath.TestManagementHub.TenantMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.TenantMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TenantMigration.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using System.Collections.Generic;
using UiPath.Scheduler.Core.BackgroundTasks;
using Microsoft.Extensions.DependencyInjection;

namespace UiPath.TestManagementHub.TenantMigration.Services
{
    /// <summary>
    /// Every collaborator is kept in readonly fields set once in the constructor, so an instance
    /// holds no per-call state.
    /// </summary>
    public class TenantMigrationProvider : ITenantMigrationProvider
    {
        private readonly ILogger<TenantMigrationProvider> _logger;

        private readonly ITenantMigrationService _tenantMigrationService;
        private readonly IDbVersionService _dbVersionService;
        private readonly ITmhBusinessTelemetry _tmhBusinessTelemetry;
        private readonly IBackgroundTaskService<TenantMigrationBackgroundTask> _backgroundTaskService;
        private readonly ITenantInfoService _tenantInfoService;
        private readonly ITenantProvisioningService _tenantProvisioningService;
        private readonly ITenantMigrationValidator _tenantMigrationValidator;

        /// <summary>
        /// Read once from options at construction; it supplies the start delay, retry count and
        /// timeout of the maintenance background task.
        /// </summary>
        private readonly TenantMigrationConfiguration _tenantMigrationConfiguration;

        /// <summary>
        /// Most dependencies are pulled from the service provider rather than injected;
        /// GetRequiredService throws at construction if a service is not registered.
        /// </summary>
        public TenantMigrationProvider(
            ILogger<TenantMigrationProvider> logger,
            IServiceProvider serviceProvider,
            IBackgroundTaskService<TenantMigrationBackgroundTask> backgroundTaskService,
            IOptions<TenantMigrationConfiguration> configOptions)
        {
            _logger = logger;

            _dbVersionService = serviceProvider.GetRequiredService<IDbVersionService>();
            _tmhBusinessTelemetry = serviceProvider.GetService<ITmhBusinessTelemetry>();
            _tenantInfoService = serviceProvider.GetRequiredService<ITenantInfoService>();
            _backgroundTaskService = backgroundTaskService;
            _tenantProvisioningService = serviceProvider.GetRequiredService<ITenantProvisioningService>();
            _tenantMigrationValidator = serviceProvider.GetService<ITenantMigrationValidator>();
            _tmhBusinessTelemetry = serviceProvider.GetRequiredService<ITmhBusinessTelemetry>();
            _tenantMigrationService = serviceProvider.GetRequiredService<ITenantMigrationService>();

            _tenantMigrationConfiguration = configOptions.Value;
        }

        public async Task<TenantMigrationCompatibilityResponse> GenerateCompatibilityReportAsync(
            Guid tenantId,
            TenantMigrationRole role,
            TenantMigrationRequest request)
        {
            try
            {
                SendTenantMigrationTelemetryEvent("TenantMigration.CompatibilityReport", tenantId, role, request);

                // The checksum depends only on the database migration version and this assembly's
                // version, appended in that order.
                var dbMigrationVersion = await _dbVersionService.GetCurrentDbVersionAsync();
                var assembly = Assembly.GetExecutingAssembly();
                var assemblyVersion = assembly.GetName().Version;

                using var hashBuilder = new ChecksumBuilder();
                // InvariantCulture keeps the text, and so the checksum, independent of the current
                // thread culture.
                hashBuilder.Append(dbMigrationVersion.ToString(CultureInfo.InvariantCulture));
                hashBuilder.Append(assemblyVersion.ToString());

                return TenantMigrationCompatibilityResponse.Successful(hashBuilder.Checksum);
            }
            catch (Exception e)
            {
                // Any failure, including in telemetry or the version lookup, is logged and
                // returned as a failure response carrying the exception message.
                _logger.LogError(e, "Failed to generate compatibility report");
                return TenantMigrationCompatibilityResponse.Failure(e.Message);
            }
        }

        public async Task<TenantMigrationDataMoveResponse> PreMaintenanceDataMoveAsync(Guid tenantId, TenantMigrationRole role, TenantMigrationDataMoveRequest request)
        {
            try
            {
                SendTenantMigrationTelemetryEvent("TenantMigration.PreMaintenanceDataMove", tenantId, role, request);

                // Validation runs before any write, so a rejected request creates no migration
                // record and no tenant.
                var validationResult = await _tenantMigrationValidator.ValidatePreMaintenanceRequestAsync(tenantId, role, request);
                if (!validationResult.Success)
                {
                    _logger.LogInformation("PreMaintenanceDataMoveAsync Validation failed", validationResult.Error);
                    return TenantMigrationDataMoveResponse.Failure(validationResult.Error);
                }

                // The migration is recorded under its correlation id, tenant and role before the
                // tenant is loaded or created.
                await _tenantMigrationService.CreateIfNotExistsAsync(request.MigrationCorrelationId, tenantId, role);

                TenantDto tenantDto;

                // Only the destination may create a tenant; the source must already have one,
                // since its identifiers are what the checksum reports.
                if (role == TenantMigrationRole.Source)
                {
                    tenantDto = await _tenantInfoService.GetByIdAsync(tenantId);
                }
                else
                {
                    tenantDto = await GetOrCreateTenantAsync(tenantId, request);
                }

                _logger.LogInformation("Successfully completed PreMaintenanceDataMove for tenant (id={tenantId}, role={role})", tenantId, role);
                return GeneratePreDataMoveResponse(tenantDto);
            }
            catch (Exception e)
            {
                // Exceptions from the helpers below, such as the ArgumentException for missing
                // peer properties, end up here and become a failure response.
                _logger.LogError(e, "Failed to complete PreMaintenanceDataMoveAsync");
                return TenantMigrationDataMoveResponse.Failure(e.Message);
            }
        }

        /// <summary>
        /// Returns properties only for a source whose tenant exists; a destination or an unknown
        /// tenant gets a response with no properties set.
        /// </summary>
        public async Task<TenantMigrationPropertiesResponse> GetPeerPropertiesAsync(Guid tenantId, TenantMigrationRole role)
        {
            var response = new TenantMigrationPropertiesResponse();

            if (role == TenantMigrationRole.Destination)
            {
                return response;
            }

            var tenant = await _tenantInfoService.GetByIdAsync(tenantId);
            if (tenant == null)
            {
                return response;
            }

            response.Properties = new Dictionary<string, string>
            {
                { nameof(TenantDto.AccountId), tenant.AccountId?.ToString() ?? string.Empty },
                { nameof(TenantDto.TenantName), tenant.TenantName },
                { nameof(TenantDto.AccountName), tenant.AccountName }
            };

            return response;
        }

        /// <summary>
        /// Returns Scheduled as soon as the task is queued; the maintenance work itself runs later
        /// in TenantMigrationMaintenanceBackgroundTaskHandler, and exceptions here are not caught.
        /// </summary>
        public async Task<TenantMigrationResponse> SetTenantInMaintenanceModeAsync(Guid tenantId, TenantMigrationRole role, TenantMigrationRequest request)
        {
            SendTenantMigrationTelemetryEvent("TenantMigration.MaintenanceMode", tenantId, role, request);

            var validationResult = await _tenantMigrationValidator.ValidateMaintenanceRequestAsync(tenantId, role, request);

            if (!validationResult.Success)
            {
                return TenantMigrationResponse.Failure(validationResult.Error);
            }

            await _backgroundTaskService.EnqueueAsync<TenantMigrationMaintenanceBackgroundTaskHandler>(
                    new TenantMigrationMaintenanceBackgroundTaskArgs
                    {
                        TenantId = tenantId,
                        MigrationCorrelationId = request.MigrationCorrelationId,
                        CallbackUrl = request.CallbackUrl
                    },
                    new BackgroundTaskOptions
                    {
                        ScheduledTime = DateTime.UtcNow.AddSeconds(_tenantMigrationConfiguration.TaskHandlerStartDurationInSeconds),
                        MaxRetries = _tenantMigrationConfiguration.MaxRetryCount,
                        Timeout = TimeSpan.FromSeconds(_tenantMigrationConfiguration.TaskHandlerTimeoutInSeconds),
                        TenantId = tenantId,
                    });

            return TenantMigrationResponse.Scheduled();
        }

        /// <summary>
        /// Builds the checksum from the tenant id, plus the account id only when one is set, so a
        /// tenant without an account hashes its id alone.
        /// </summary>
        private static TenantMigrationDataMoveResponse GeneratePreDataMoveResponse(TenantDto tenant)
        {
            var checksumBuilder = new ChecksumBuilder();
            checksumBuilder.Append(tenant.Id.ToString());

            if (tenant.AccountId != null)
            {
                checksumBuilder.Append(tenant.AccountId.ToString());
            }

            var propertiesChecksum = checksumBuilder.Checksum;
            return TenantMigrationDataMoveResponse.Successful(propertiesChecksum);
        }

        /// <summary>
        /// An existing tenant is reused, so repeating the data move on the destination does not
        /// provision it twice.
        /// </summary>
        private async Task<TenantDto> GetOrCreateTenantAsync(Guid tenantId, TenantMigrationDataMoveRequest request)
        {
            var tenant = await _tenantInfoService.GetByIdAsync(tenantId);

            if (tenant != null)
            {
                return tenant;
            }

            var createTenantCmd = ExtractCreateTenantCmdFromRequest(tenantId, request);
            return await _tenantProvisioningService.CreateTenantAsync(createTenantCmd);
        }

        /// <summary>
        /// All three peer property keys must be present or an ArgumentException with the validation
        /// error code is thrown; their values may still be empty.
        /// </summary>
        private static CreateTenant ExtractCreateTenantCmdFromRequest(Guid tenantId, TenantMigrationDataMoveRequest request)
        {
            if (request.PeerProperties == null ||
                !request.PeerProperties.TryGetValue(nameof(TenantDto.TenantName), out var tenantName) ||
                !request.PeerProperties.TryGetValue(nameof(TenantDto.AccountId), out var accountId) ||
                !request.PeerProperties.TryGetValue(nameof(TenantDto.AccountName), out var accountName))
            {
                throw new ArgumentException(ErrorCodes.Validation_TenantMigration_Invalid_PeerProperties);
            }

            var createTenantCmd = new CreateTenant
            {
                Id = tenantId,
                TenantName = tenantName,
                AccountId = string.IsNullOrEmpty(accountId) ? (Guid?)null : Guid.Parse(accountId),
                AccountName = accountName
            };
            return createTenantCmd;
        }

        /// <summary>
        /// The constraint lets both plain and data-move requests be passed, since only
        /// MigrationCorrelationId is read from the request.
        /// </summary>
        private void SendTenantMigrationTelemetryEvent<T>(string evtName, Guid tenantId, TenantMigrationRole role, T request) where T : TenantMigrationRequest
        {
            var properties = new Dictionary<string, string>
            {
                { "TenantId", tenantId.ToString() },
                { "MigrationCorrelationId", request.MigrationCorrelationId },
                { "Role", role.ToString()}
            };

            var be = new BusinessEvent(evtName);
            be.AddProperties(properties);

            _tmhBusinessTelemetry.TrackBusinessEvent(be);
        }
    }
}
