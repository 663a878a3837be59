using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.WebApiCommon
{
    public static class CommandContextExtensions
    {
        /// <summary>
        /// Attaches the current operation context to the command (correlation id, and tenant and
        /// user where the command carries them) and returns the same command.
        /// </summary>
        public static T UseCommandContext<T>(this T command, IOperationContextAccessor operationContextAccessor) where T : CommandBase
        {
            var context = operationContextAccessor.OperationContext;
            command.CorrelationId = context.CorrelationId;
            if (command is TenantAwareCommandBase tenantAware)
            {
                tenantAware.TenantId = context.TenantKey;
            }
            if (command is MayBeUserAwareCommandBase userAware)
            {
                userAware.UserId = context.UserContext?.UserId;
            }
            return command;
        }
    }
}
