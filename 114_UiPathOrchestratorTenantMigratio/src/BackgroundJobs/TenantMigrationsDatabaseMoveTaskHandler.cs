using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.Api;
using UiPath.Orchestrator.TenantMigrations.Helpers;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs;

/// <summary>
/// The database half of a tenant move: the request is validated, the rows are moved, then the
/// storage move is queued with the database move's checksum (it reports to the callback when the
/// files are across). A refused request or a failed move is reported to the callback at once.
/// </summary>
internal abstract class TenantMigrationsDatabaseMoveTaskHandler<TArgs> : IBackgroundTaskHandler<TArgs, IUiBackgroundTaskRuntimeInfo>
    where TArgs : DataMoveBaseTaskHandlerArgs
{
    private readonly IGlobalWorkflowServiceClient _serviceClient;
    private readonly ITenantMigrationValidator _migrationValidator;
    private readonly IUiBackgroundTaskService<UiBackgroundTask> _backgroundTaskService;

    protected TenantMigrationsDatabaseMoveTaskHandler(
        IUnitOfWorkProvider unitOfWorkProvider,
        IGlobalWorkflowServiceClient serviceClient,
        ITenantMigrationValidator migrationValidator,
        IUiBackgroundTaskService<UiBackgroundTask> backgroundTaskService)
    {
        UnitOfWorkProvider = unitOfWorkProvider;
        _serviceClient = serviceClient;
        _migrationValidator = migrationValidator;
        _backgroundTaskService = backgroundTaskService;
    }

    protected IUnitOfWorkProvider UnitOfWorkProvider { get; }

    protected abstract TenantMigrationRole Role { get; }

    protected abstract Task<OperationResult<string>> ExecuteDataMoveAsync(TArgs args, CancellationToken ct);

    public async Task<BackgroundTaskResult> ExecuteAsync(TArgs args, IUiBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        OperationResult<string> result;
        var validation = await _migrationValidator.ValidateDataMoveAsync(args, Role);
        if (!validation.Success)
        {
            result = OperationResult<string>.Failure(validation.Error);
        }
        else
        {
            try
            {
                result = await ExecuteDataMoveAsync(args, ct);
            }
            catch (Exception ex)
            {
                result = OperationResult<string>.Failure(ex.Message);
            }
        }

        if (result.Success)
        {
            await _backgroundTaskService.EnqueueAsync<TenantMigrationsStorageMoveTaskHandler>(
                new StorageMoveTaskHandlerArgs
                {
                    MigrationId = args.MigrationId,
                    TenantId = args.TenantId,
                    TenantKey = args.TenantKey,
                    IntermediaryStorageConnection = args.IntermediaryStorageConnection,
                    CallbackUrl = args.CallbackUrl,
                    DataMoveCopyType = Role == TenantMigrationRole.Source ? DataMoveCopyType.Source : DataMoveCopyType.Destination,
                    DatabaseMoveChecksum = result.Value
                },
                new BackgroundTaskOptions().UseTaskContext(backgroundTask),
                ct);
        }
        else if (Uri.TryCreate(args.CallbackUrl, UriKind.Absolute, out var callbackUrl))
        {
            await _serviceClient.SendResponseAsync(callbackUrl, TenantMigrationDataMoveResponse.Failure(result.Error));
        }

        return BackgroundTaskResult.Ok;
    }
}
