/*
 * Deletes a batch of test case logs and the records tied to them when the scheduler runs a task
 * carrying TestCaseLogDeleteBackgroundTaskArgs. ExecuteAsync first sets the operation context to
 * the task's tenant and disables soft-delete filtering. It then loads the requested logs and runs
 * the static delete helpers in a fixed order, resolving each service from one shared scope. Robot
 * logs, attachments, test step logs and assertions go before the logs themselves, and the defects
 * linked to the logs go last. Any exception is logged and rethrown.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using ITestCaseLogService = UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class TestCaseLogDeleteBackgroundTaskHandler : IBackgroundTaskHandler<
    TestCaseLogDeleteBackgroundTaskArgs, CoreBackgroundTask>
{
    /// <summary>
    /// Public, and the same value is given to the BackgroundTaskHandler attribute on the class.
    /// </summary>
    public const string HandlerName = "TestCaseLogDeleteBackgroundTaskHandler";
    private readonly ILogger<TestCaseLogDeleteBackgroundTaskHandler> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Injected directly and used only for the initial lookup. The deletion itself uses a separate
    /// ITestCaseLogService resolved from the per-run scope.
    /// </summary>
    private readonly ITestCaseLogService _testCaseLogService;
    /// <summary>
    /// Neither readonly nor set in the constructor. SetOperationContext assigns it on each run, so
    /// that call must come before the SetScoped call that uses it.
    /// </summary>
    private IOperationContextAccessor _operationContextAccessor;
    
    public TestCaseLogDeleteBackgroundTaskHandler(ILogger<TestCaseLogDeleteBackgroundTaskHandler> logger, 
        IServiceScopeFactory serviceScopeFactory, ITestCaseLogService testCaseLogService)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _testCaseLogService = testCaseLogService;
    }
    
    public async Task<BackgroundTaskResult> ExecuteAsync(TestCaseLogDeleteBackgroundTaskArgs args, CoreBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        _logger.LogInformation("{HandlerName} started.", HandlerName);
        SetOperationContext(backgroundTask);
        using (_operationContextAccessor.SetScoped(ctx =>ctx.WithSoftDeleteFilteringDisabled()))
        {
            try
            {
                // One scope per run. Every helper resolves its service from it, and it is disposed
                // when control leaves the try block.
                using var scope = _serviceScopeFactory.CreateScope();

                // Only logs this lookup returns are processed. Ids in the args that it does not
                // return are skipped by every delete below.
                var testCaseLogs = await _testCaseLogService.GetAllByIdsAsync(args.TestCaseLogIds);
                // A deferred LINQ projection, so each helper that receives it enumerates
                // testCaseLogs again.
                var testCaseLogIds = testCaseLogs.Select(tcl => tcl.Id);
                // The records keyed by test case log id are deleted before DeleteTestCaseLogsAsync
                // removes the logs they refer to.
                await DeleteRobotLogsAsync(testCaseLogIds, scope);
                await DeleteTestCaseLogAttachmentsAsync(testCaseLogIds, scope);
                await DeleteTestStepLogsAsync(testCaseLogIds, scope);
                await DeleteTestCaseLogAssertionsAsync(testCaseLogIds, scope);
                await DeleteTestCaseLogsAsync(testCaseLogIds, scope);
                // Defect ids come from the DTOs loaded at the start, not from a query made after
                // the logs are deleted.
                await DeleteDefectsAsync(testCaseLogs, scope);
            }
            catch (Exception e)
            {
                // Only the message is logged, at information level. The exception is then rethrown
                // unchanged, so ExecuteAsync never returns Ok after a failed step.
                _logger.LogInformation("Could not bulk delete test case logs. Reason: {Message}", e.Message);
                throw;
            }
        }
        return BackgroundTaskResult.Ok;
    }

    private void SetOperationContext(CoreBackgroundTask backgroundTask)
    {
        // we need to set the operation context for deleting via the entity services
        using var scope = _serviceScopeFactory.CreateScope();
        _operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
        // The tenant is applied only when the task carries one. Otherwise the context keeps
        // whatever tenant it already had.
        if (backgroundTask.TenantId.HasValue)
        {
            _operationContextAccessor.OperationContext.WithTenant(backgroundTask.TenantId.Value);
        }
    }
    
    private static async Task DeleteRobotLogsAsync(IEnumerable<Guid> testCaseLogIds, IServiceScope scope)
    {
        var robotLogsService = scope.ServiceProvider.GetRequiredService<IRobotLogsService>();
        await robotLogsService.BulkDeleteByTestCaseLogIdsAsync(testCaseLogIds);
    }
    
    private static async Task DeleteTestCaseLogAttachmentsAsync(IEnumerable<Guid> testCaseLogIds, IServiceScope scope)
    {
        var attachmentService = scope.ServiceProvider.GetRequiredService<IAttachmentService>();
        await attachmentService.BulkDeleteByObjectIdsAsync(testCaseLogIds);
    }
    
    private static async Task DeleteTestStepLogsAsync(IEnumerable<Guid> testCaseLogIds, IServiceScope scope)
    {
        var testStepLogService = scope.ServiceProvider.GetRequiredService<ITestStepLogService>();
        await testStepLogService.BulkDeleteByTestCaseLogIdsAsync(testCaseLogIds);
    }
            
    private static async Task DeleteTestCaseLogAssertionsAsync(IEnumerable<Guid> testCaseLogIds, IServiceScope scope)
    {
        var assertionService = scope.ServiceProvider.GetRequiredService<ITestCaseLogAssertionService>();
        await assertionService.BulkDeleteByTestCaseLogIdsAsync(testCaseLogIds);
    }
    
    private static async Task DeleteTestCaseLogsAsync(IEnumerable<Guid> testCaseLogIds, IServiceScope scope)
    {
        var testCaseLogService = scope.ServiceProvider.GetRequiredService<ITestCaseLogService>();
        await testCaseLogService.BulkDeleteAsync(testCaseLogIds);
    }

    private static async Task DeleteDefectsAsync(IEnumerable<Abstractions.DTOs.TestCaseLogDto> testCaseLogs, 
        IServiceScope scope)
    {
        // Logs without a defect hold Guid.Empty and are dropped. Duplicates are kept: DefectIds A,
        // Empty, A yield A, A.
        var defectIds = testCaseLogs.Where(x => x.DefectId != Guid.Empty).Select(x => x.DefectId);
        var defectService = scope.ServiceProvider.GetRequiredService<IDefectService>();
        await defectService.BulkDeleteAsync(defectIds);
    }
}
