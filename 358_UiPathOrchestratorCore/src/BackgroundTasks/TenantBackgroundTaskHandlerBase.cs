/*
 * Runs a background task inside the tenant and user scope recorded on the task's runtime info.
 * ExecuteAsync first rejects an already-cancelled token, then makes the token the current UI
 * cancellation token and switches the ABP session to the task's tenant and user. Only then does it
 * call the subclass's InternalExecuteAsync, and both scopes are disposed once that call finishes
 * or throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    public abstract class TenantBackgroundTaskHandlerBase<TArgs, TTaskInfo> : IBackgroundTaskHandler<TArgs, TTaskInfo>, ITenantBackgroundTaskHandler
        where TTaskInfo : IBackgroundTaskRuntimeInfo<int?, long?>
    {
        protected TenantBackgroundTaskHandlerBase()
        {
            AbpSession = NullAbpSession.Instance;
        }

        public IAbpSession AbpSession { get; set; }

        public async Task<BackgroundTaskResult> ExecuteAsync(TArgs args, TTaskInfo backgroundTask, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();

            using var _ = UiCancellationTokenProvider.SetCurrent(ct);
            using var __ = AbpSession.Use(backgroundTask.TenantId, backgroundTask.UserId);
            return await InternalExecuteAsync(args, backgroundTask);
        }

        protected abstract Task<BackgroundTaskResult> InternalExecuteAsync(TArgs args, TTaskInfo backgroundTask);
    }
}
