/*
 * Runs a background task inside an operation context rebuilt from the task. When the task has a
 * tenant key, the tenant is looked up through the tenant info service proxy. Its tenant and
 * account ids and names are then set in the context, together with a correlation id and the task's
 * cancellation token, before the base runner executes the task. The scope is disposed once
 * execution finishes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Services;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.WebApiCommon.BackgroundServices;

public sealed class TmBackgroundTaskRunnerService<T> : BackgroundTaskRunnerService<T>
    where T : class, IBackgroundTaskInfo, new()
{
    private readonly IOperationContextAccessor _operationContextAccessor;

    public TmBackgroundTaskRunnerService(
        IBackgroundTaskQueueStore<T> queueStore,
        IBackgroundTaskServices services,
        IOperationContextAccessor operationContextAccessor)
        : base(queueStore, services)
    {
        _operationContextAccessor = operationContextAccessor;
    }

    public override async Task<BackgroundTaskResult> ExecuteAsync(BackgroundTaskExecutionContext executionContext)
    {
        Guid? tenantId = executionContext.TaskInfo.TenantKey;
        // Stays null for a task without a tenant key, or when the lookup returns null. In either
        // case the null-conditional accesses below set the tenant and account fields to null.
        TenantDto tenant = null;

        if (tenantId.HasValue)
        {
            var tenantInfoService = executionContext.TaskServices.GetRequiredService<IServiceProxy<ITenantInfoService>>();
            tenant = await tenantInfoService.Service.GetByIdAsync(tenantId.Value);
        }

        using IDisposable opctx = _operationContextAccessor.SetScoped(context => context
            .WithTenant(tenant?.Id, tenant?.TenantName)
            .WithAccount(tenant?.AccountId, tenant?.AccountName)
            .WithCorrelationId(executionContext.TaskInfo.CorrelationId ?? Guid.NewGuid())
            .WithCancellationToken(executionContext.CancellationToken));

        return await base.ExecuteAsync(executionContext);
    }
}
