/*
 * Copies the current operation's correlation id, tenant key and user id onto background task
 * options, and returns the same instance so calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.BackgroundServices;

namespace UiPath.TestManagementHub.WebApiCommon.Extensions
{
    public static class BackgroundTaskOptionsExtensions
    {
        public static BackgroundTaskOptions WithContext(this BackgroundTaskOptions opt, IOperationContextAccessor context)
        {
            opt.CorrelationId= context.OperationContext.CorrelationId;
            opt.TenantId = context.OperationContext.TenantKey;
            // A null user context leaves UserId null instead of throwing. OperationContext itself
            // is not null-checked.
            opt.UserId = context.OperationContext.UserContext?.UserId;
            return opt;
        }
    }
}
