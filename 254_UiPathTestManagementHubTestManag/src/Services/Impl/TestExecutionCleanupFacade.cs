using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// Cleans up a deleted test execution as TestCaseCleanupFacade does a test case: its attachments,
/// labels and custom field values, then its test case logs, and the execution row last.
/// </summary>
public class TestExecutionCleanupFacade : AbstractCleanupFacade, ICleanUpFacade
{
    public TestExecutionCleanupFacade(IServiceScopeFactory serviceScopeFactory, IOperationContextAccessor operationContextAccessor) : base(serviceScopeFactory, operationContextAccessor)
    {
    }

    public override async Task CleanUpAsync(Guid objectId)
    {
        using (OperationContextAccessor.SetScoped(ctx => ctx.WithSoftDeleteFilteringDisabled()))
        {
            await CleanUpAttachmentsAsync([objectId]);
            await CleanUpObjectLabelsAsync(objectId);
            await CleanUpCustomFieldValuesAsync(objectId);

            using var scope = ServiceScopeFactory.CreateScope();
            var testCaseLogService = scope.ServiceProvider.GetRequiredService<Abstractions.ServiceInterfaces.ITestCaseLogService>();
            var testCaseLogs = await testCaseLogService.GetTestCaseLogsWithTestCase(objectId);
            await testCaseLogService.BulkDeleteAsync(testCaseLogs.Select(testCaseLog => testCaseLog.Id).ToList());

            var testExecutionService = scope.ServiceProvider.GetRequiredService<ITestExecutionService>();
            await testExecutionService.HardDeleteAsync(objectId);
        }
    }

    public override async Task CleanUpAsync(IEnumerable<Guid> objectIds)
    {
        foreach (var objectId in objectIds)
        {
            await CleanUpAsync(objectId);
        }
    }
}
