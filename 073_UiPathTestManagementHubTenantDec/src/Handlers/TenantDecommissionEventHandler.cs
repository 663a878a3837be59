/*
 * Turns qualifying TenantDecommissionStarted bus messages into a decommission job plus a delayed
 * background task. Handle ignores messages for other operation types or with a non-default status.
 * For the rest, it creates the job through the job service from the message fields.
 * EnqueueBackgroundHandler then schedules TenantDecommissionBackgroundTaskHandler with the job as
 * its argument, and only afterwards marks the job Queued. Starting and stopping the subscription
 * are forwarded to the base handler through explicit ISubscriberRegistrar members.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces;
using UiPath.TestManagementHub.TenantDecommission.BackgroundTasks;
using UiPath.TestManagementHub.TenantDecommission.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.TenantDecommission.Handlers;

public class TenantDecommissionEventHandler : BaseEventHandler,
    IHandle<TenantDecommissionStarted>,
    ISubscriber<TenantDecommissionStarted>,
    ISubscriberRegistrar
{
    private readonly IBackgroundTaskService<TenantDecommissionBackgroundTask> _backgroudTaskService;
    private readonly TenantDecommissionConfiguration _tenantDecommissionConfiguration;
    private readonly ITenantDecommissionJobService _tenantDecommissionJobService;

    public TenantDecommissionEventHandler(
        ISimpleServiceBus simpleServiceBus,
        ITenantDecommissionJobService tenantDecommissionJobService,
        IBackgroundTaskService<TenantDecommissionBackgroundTask> taskService,
        IOptions<TenantDecommissionConfiguration> configOptions
        ) : base(simpleServiceBus)
    {
        _tenantDecommissionJobService = tenantDecommissionJobService;
        _backgroudTaskService = taskService;
        // IOptions values are read once here, so this instance keeps the configuration it was
        // built with.
        _tenantDecommissionConfiguration = configOptions.Value;
    }

    public async Task Handle(TenantDecommissionStarted message)
    {
        // Both checks must pass: only DeleteTenantData operations whose OperationStatus equals the
        // enum's default value start a job. Anything else returns without side effects.
        if (message.OperationType != UiPath.TestManagementHub.TestManagement.Abstractions.Enums.TenantDecommissionOperationType.DeleteTenantData ||
            message.OperationStatus != default)
        {
            return;
        }

        var command = new CreateTenantDecommissionJob
        {
            TenantId = message.TenantId,
            OperationId = message.OperationId,
            OrganizationId = message.OrganizationId,
            DeletionTime = message.DeletionTime,
            CallbackUrl = message.CallbackUrl
        };

        // The returned DTO and its Id are what the background task carries and what the later
        // Queued update targets.
        var jobDto = await _tenantDecommissionJobService.CreateJobAsync(command);

        await EnqueueBackgroundHandler(jobDto);
    }

    private async Task EnqueueBackgroundHandler(TenantDecommissionJobDto jobDto)
    {
        var jobArgs = new TenantDecommissionBackgroundTaskArgs { TenantDecommissionJob = jobDto };
        var configuration = _tenantDecommissionConfiguration;
        // With TaskHandlerStartDurationInSeconds = 60 and TaskHandlerTimeoutInSeconds = 3600, the
        // task is due one minute after now (UTC) and gets a one-hour timeout. The task is also
        // tagged with the job's tenant.
        var options = new BackgroundTaskOptions
        {
            ScheduledTime = DateTime.UtcNow.AddSeconds(configuration.TaskHandlerStartDurationInSeconds),
            MaxRetries = configuration.MaxRetryCount,
            Timeout = TimeSpan.FromSeconds(configuration.TaskHandlerTimeoutInSeconds),
            TenantId = jobDto.TenantId
        };

        await _backgroudTaskService.EnqueueAsync<TenantDecommissionBackgroundTaskHandler>(
            jobArgs,
            options,
            default);

        // Queued is written only after EnqueueAsync returns. If enqueueing throws, the exception
        // leaves Handle and the job keeps whatever status CreateJobAsync gave it.
        var updateJob = new UpdateTenantDecommissionJob
        {
            Id = jobDto.Id,
            Status = TenantDecommissionJobStatus.Queued
        };

        await _tenantDecommissionJobService.UpdateJobAsync(updateJob);
    }

    /// <summary>
    /// Explicit interface members, so these forwarders are reachable only through an
    /// ISubscriberRegistrar reference.
    /// </summary>
    void ISubscriberRegistrar.StartSubscribing() => StartSubscribing();

    void ISubscriberRegistrar.StopSubscribing() => StopSubscribing();
}
