/*
 * Removes a test case with everything attached to it, and can do this for one id or for a sequence
 * of ids. Soft-delete filtering is switched off for the whole run. Attachments, labels and custom
 * field values go through the base class first. Steps and parameters are then deleted through
 * services taken from one new DI scope, and the test case itself is hard-deleted last from that
 * same scope.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Common.Paging;


namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class TestCaseCleanupFacade : AbstractCleanupFacade, ICleanUpFacade
{
    public TestCaseCleanupFacade(IServiceScopeFactory serviceScopeFactory, IOperationContextAccessor operationContextAccessor): base(serviceScopeFactory, operationContextAccessor)
    {
        
    }

    public override async Task CleanUpAsync(Guid objectId)
    {
        // The scoped context turns off soft-delete filtering until the block ends, so rows already
        // marked deleted are still found and removed.
        using (OperationContextAccessor.SetScoped(ctx => ctx.WithSoftDeleteFilteringDisabled()))
        {
            await CleanUpAttachmentsAsync([objectId]);
            await CleanUpObjectLabelsAsync(objectId);
            await CleanUpCustomFieldValuesAsync(objectId);
            // One scope serves the step, parameter and test case services, and it is disposed when
            // the block ends.
            using var scope = ServiceScopeFactory.CreateScope();
            await DeleteTestStepsAsync(objectId, scope);
            await DeleteParametersAsync(objectId, scope);
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
            await testCaseService.HardDeleteTestCaseAsync(objectId);
        }
    }

    /// <summary>
    /// Runs one id at a time. Each call sets up its own scoped context and DI scope, and a failure
    /// stops any ids that follow.
    /// </summary>
    public override async Task CleanUpAsync(IEnumerable<Guid> objectIds)
    {
        foreach (var objectId in objectIds)
        {
            await CleanUpAsync(objectId);
        }
    }

    private static async Task DeleteTestStepsAsync(Guid testCaseId, IServiceScope scope)
    {
        var testStepService = scope.ServiceProvider.GetRequiredService<ITestStepService>();
        await testStepService.DeleteByTestCaseIdAsync(testCaseId);
    }
    
    private static async Task DeleteParametersAsync(Guid testCaseId, IServiceScope scope)
    {
        var parameterService = scope.ServiceProvider.GetRequiredService<IParameterService>();
        await parameterService.DeleteAllByObjectIdAsync(testCaseId);
    }
}
