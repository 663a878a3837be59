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

        /// <summary>
        /// Attaches the current operation's correlation id to the event and returns the same event.
        /// </summary>
        public static T UseEventContext<T>(this T eventMessage, IOperationContextAccessor operationContextAccessor) where T : EventBase
        {
            eventMessage.CorrelationId = operationContextAccessor.OperationContext.CorrelationId;
            return eventMessage;
        }
    }
}
