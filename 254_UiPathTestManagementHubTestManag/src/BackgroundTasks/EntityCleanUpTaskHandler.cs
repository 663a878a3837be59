/*
 * Runs on the entity clean-up schedule and, instead of deleting anything itself, publishes one
 * EntityCleanupRequested message on the simple service bus. The args are empty and unused. The
 * work between the start and finish log entries is the publish alone.
 */
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class EntityCleanUpTaskHandler : IBackgroundTaskHandler<EmptyArgs, CoreBackgroundTask>
{
    private const string HandlerName = "EntityCleanUpTaskHandler";
    private readonly ILogger<EntityCleanUpTaskHandler> _logger;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ISimpleServiceBus _simpleServiceBus;

    public EntityCleanUpTaskHandler(
        ILogger<EntityCleanUpTaskHandler> logger,
        IOperationContextAccessor  operationContextAccessor,
        ISimpleServiceBus simpleServiceBus)
    {
        _logger = logger;
        _operationContextAccessor = operationContextAccessor;
        _simpleServiceBus = simpleServiceBus;
    }    
    
    public async Task<BackgroundTaskResult> ExecuteAsync(
        EmptyArgs args,
        CoreBackgroundTask backgroundTask,
        CancellationToken ct = default)
    {
        _logger.LogInformation("{HandlerName} started", HandlerName);
        
        // Tenant, project and soft-delete filtering are switched off only for this using block,
        // which closes right after the publish.
        using (_operationContextAccessor.SetScoped(ctx => ctx
                   .WithTenantFilteringDisabled()
                   .WithProjectFilteringDisabled()
                   .WithSoftDeleteFilteringDisabled()))
        {
            // The only target named is AttachmentExpirationInfo. The Ok returned below means the
            // request was published, not that any entity was removed.
            await _simpleServiceBus.Publish(new EntityCleanupRequested
            {
                EntityName = "AttachmentExpirationInfo"
            });
        }
        
        _logger.LogInformation("{HandlerName} finished", HandlerName);

        return BackgroundTaskResult.Ok;
    }
}
