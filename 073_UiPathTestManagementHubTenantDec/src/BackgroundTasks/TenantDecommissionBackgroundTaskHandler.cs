/*
 * Runs one tenant decommission job as a background task and records how it went. ExecuteAsync
 * opens a DI scope and sets the job's tenant and account on that scope's operation context. It
 * then marks the job as processing and runs three delete processors in a fixed order: data, then
 * storage, then the tenant entry. Any exception stops the chain and is stored in a shared context
 * object. Whether the run fails or not, the job row then gets its final status, and a
 * TenantDecommissionFinished message is published on the service bus.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Newtonsoft.Json;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.DeleteProcessors;
using UiPath.TestManagementHub.TenantDecommission.Persistence;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;

namespace UiPath.TestManagementHub.TenantDecommission.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class TenantDecommissionBackgroundTaskHandler(IMapper mapper,
        ILogger<TenantDecommissionBackgroundTaskHandler> logger,
        IServiceScopeFactory serviceScopeFactory,
        IOptions<TenantDecommissionConfiguration> configOptions,
        ITenantInfoService tenantInfoService,
        ITenantDecommissionJobService tenantDecommissionJobService,
        ISimpleServiceBus serviceBus)
    : IBackgroundTaskHandler<TenantDecommissionBackgroundTaskArgs, TenantDecommissionBackgroundTask>
{
    /// <summary>
    /// The scheduler registration attribute and the log messages both use this name.
    /// </summary>
    public const string HandlerName = "TenantDecommissionBackgroundTaskHandler";

    private readonly ILogger<TenantDecommissionBackgroundTaskHandler> _logger = logger;
    private readonly IMapper _mapper = mapper;
    private readonly IServiceScopeFactory _serviceScopeFactory = serviceScopeFactory;
    /// <summary>
    /// Options are read once at construction, so MaxRetryCount stays fixed for the life of the
    /// handler.
    /// </summary>
    private readonly TenantDecommissionConfiguration _tenantDecommissionConfiguration = configOptions.Value;
    private readonly ITenantInfoService _tenantInfoService = tenantInfoService;
    private readonly ITenantDecommissionJobService _tenantDecommissionJobService = tenantDecommissionJobService;
    private readonly ISimpleServiceBus _serviceBus = serviceBus;

    /// <summary>
    /// Always returns Ok, even when a step fails. A failure is reported only through the job row's
    /// Failed status and the Error status on the published message.
    /// </summary>
    public async Task<BackgroundTaskResult> ExecuteAsync(TenantDecommissionBackgroundTaskArgs args,
                                                       TenantDecommissionBackgroundTask backgroundTask,
                                                       CancellationToken ct = default)
    {
        var tenantDecommissionJob = args.TenantDecommissionJob;

        _logger.LogInformation("{HandlerName} started, TenantDecommissionJob: {Job}.", HandlerName, JsonConvert.SerializeObject(tenantDecommissionJob));

        // One context instance is shared by every processor and by the catch and finally blocks,
        // so an error set anywhere decides the final status.
        var context = new TenantDecommissionBackgroundTaskContext();
        using (var scope = _serviceScopeFactory.CreateScope())
        {
            try
            {
                var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
                // Tenant and account are placed on the scoped operation context before any
                // processor is resolved from the same scope.
                await AddTenantContext(operationContextAccessor, tenantDecommissionJob);

                await UpdateExecutionStarted(tenantDecommissionJob);

                var tenantDecommissionersProcessors = GetTenantDecommissionProcessors(scope.ServiceProvider);

                // Processors run one after another in list order. Because the loop is inside the
                // try, an exception from one processor skips the rest.
                foreach (var tenantDecommissionProcessor in tenantDecommissionersProcessors)
                {
                    await tenantDecommissionProcessor.Process(tenantDecommissionJob, context);
                }
            }
            catch (Exception ex)
            {
                context.IsError = true;
                // The error text comes from the exception's details, with
                // MigrationConfig.MaxSizeVeryLargeString (5,000) passed as the size limit.
                context.ErrorMessage = ex.GetDetails(MigrationConfig.MaxSizeVeryLargeString);
                _logger.LogError("Error in '{HandlerName}', Error: {ErrorMessage}", HandlerName, context.ErrorMessage);
            }
            finally
            {
                // The finally block runs on both success and failure. It writes the Completed or
                // Failed status first and then publishes the finish message, built from the job
                // DTO that UpdateExecutionStarted may have changed.
                await UpdateFinalStatus(tenantDecommissionJob, context);

                var messageToPublish = _mapper.Map<TenantDecommissionFinished>(tenantDecommissionJob);
                messageToPublish.OperationEnd = DateTime.UtcNow;
                messageToPublish.OperationStatus = context.IsError ? TenantDecommissionOperationStatus.Error : TenantDecommissionOperationStatus.Completed;
                messageToPublish.OperationType = TenantDecommissionOperationType.PlatformTenantDecommission;
                await _serviceBus.Publish(messageToPublish);
            }
        }

        _logger.LogInformation("{HandlerName} finished.", HandlerName);

        return BackgroundTaskResult.Ok;
    }

    private async Task UpdateExecutionStarted(TenantDecommissionJobDto tenantDecommissionJob)
    {
        // This check runs before anything is written. When it throws, the catch in ExecuteAsync
        // marks the job Failed and no processor runs. For example, with MaxRetryCount 3, a job
        // arriving with RetryCount 3 fails at this point.
        if (tenantDecommissionJob.RetryCount >= _tenantDecommissionConfiguration.MaxRetryCount)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Unexpected, $"Retry count exceeded, job failed. Job Details: {tenantDecommissionJob}");
        }

        var updateJobCommand = new UpdateTenantDecommissionJob()
        {
            ExecutionStarted = DateTime.UtcNow,
            Id = tenantDecommissionJob.Id,
            Status = TenantDecommissionJobStatus.Processing
        };

        // A start time that is already set means an earlier attempt began, so this run counts as a
        // retry. For example, RetryCount 2 becomes 3 both in the command and in the DTO. With
        // MaxRetryCount 3, the next attempt then fails the check above. The first attempt leaves
        // the count unchanged.
        if (tenantDecommissionJob.ExecutionStarted.HasValue && tenantDecommissionJob.ExecutionStarted.Value != DateTime.MinValue)
        {
            updateJobCommand.RetryCount = ++tenantDecommissionJob.RetryCount;
        }

        await _tenantDecommissionJobService.UpdateJobAsync(updateJobCommand);

        // Copying the stored values back keeps the in-memory job in line with the database before
        // it is passed to the processors and the mapper.
        tenantDecommissionJob.ExecutionStarted = updateJobCommand.ExecutionStarted;
        tenantDecommissionJob.Status = updateJobCommand.Status;
    }

    private async Task UpdateFinalStatus(TenantDecommissionJobDto tenantDecommissionJob, TenantDecommissionBackgroundTaskContext context)
    {
        var updateJobCommand = new UpdateTenantDecommissionJob()
        {
            Id = tenantDecommissionJob.Id,
            ExecutionFinished = DateTime.UtcNow
        };

        // On success ErrorDetails is set to an empty string, which overwrites any text left by an
        // earlier failed attempt.
        if (context.IsError)
        {
            updateJobCommand.ErrorDetails = context.ErrorMessage;
            updateJobCommand.Status = TenantDecommissionJobStatus.Failed;
        }
        else
        {
            updateJobCommand.ErrorDetails = string.Empty;
            updateJobCommand.Status = TenantDecommissionJobStatus.Completed;
        }

        await _tenantDecommissionJobService.UpdateJobAsync(updateJobCommand);
    }

    /// <summary>
    /// The list order is the execution order. Each processor is resolved from the caller's scope,
    /// so it shares that scope's scoped services.
    /// </summary>
    private static List<ITenantDecommissionProcessor> GetTenantDecommissionProcessors(IServiceProvider serviceProvider)
        => [
                serviceProvider.GetRequiredService<ITenantDecommissionProcessor<DeleteTenantDataProcessor>>(),
                serviceProvider.GetRequiredService<ITenantDecommissionProcessor<DeleteTenantStorageProcessor>>(),
                serviceProvider.GetRequiredService<ITenantDecommissionProcessor<DeleteTenantEntryProcessor>>(),
            ];

    private async Task AddTenantContext(IOperationContextAccessor operationContextAccessor, TenantDecommissionJobDto tenantDecommissionJob)
    {
        // The tenant lookup runs with soft-delete filtering disabled for the length of the using
        // block.
        using (operationContextAccessor.SetScoped(oc => oc.WithSoftDeleteFilteringDisabled()))
        {
            TenantDto tenant = await _tenantInfoService.GetByIdAsync(tenantDecommissionJob.TenantId);
            // If no tenant is found, the null-conditional operators pass nulls for the tenant and
            // account values.
            operationContextAccessor.OperationContext.WithTenant(tenant?.Id, tenant?.TenantName).WithAccount(tenant?.AccountId, tenant?.AccountName);
        }
    }
}
