/*
 * Background task that uninstalls a solution by deleting its folder. The delete runs under a
 * session and unit of work scoped to that folder.
 */
using System.Threading;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions.Dtos;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.AutomationSolutions.Services;

[BackgroundTaskHandler(HandlerName)]
internal class UninstallSolutionTaskHandler : ITenantBackgroundTaskHandler<UninstallSolutionArgs, IUiBackgroundTaskRuntimeInfo>
{
    /// <summary>
    /// Name under which the task runner registers this handler.
    /// </summary>
    private const string HandlerName = "UninstallSolution";
    private readonly IFoldersService _foldersService;
    private readonly IUiSession _uiSession;
    private readonly IUnitOfWorkManager _unitOfWorkManager;

    public UninstallSolutionTaskHandler(IFoldersService foldersService, IUiSession uiSession, IUnitOfWorkManager unitOfWorkManager)
    {
        _foldersService = foldersService;
        _uiSession = uiSession;
        _unitOfWorkManager = unitOfWorkManager;
    }
    public async Task<BackgroundTaskResult> ExecuteAsync(UninstallSolutionArgs args, IUiBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
    {
        try
        {
            using (_uiSession.UseOrganizationUnit(args.FolderId))
            {
                await _unitOfWorkManager.WithUnitOfWorkAsync(
                    async uow =>
                    {
                        // The request context is set to the task's tenant and user inside the unit
                        // of work, before the delete runs, so the delete runs with that tenant and
                        // user as context.
                        UiPath.Orchestrator.Core.Web.RequestContextProvider.SetContextData(backgroundTask.TenantId, backgroundTask.UserId);
                        await _foldersService.DeleteAsync(args.FolderId);
                    });
            }
        }
        catch (Exception ex)
        {
            // Any failure is reported as failed, without retry and without the runner logging the
            // exception. Success returns Ok.
            return BackgroundTaskResult.Failed(ex, shouldRetry: false, logException: false);
        }

        return BackgroundTaskResult.Ok;
    }
}
