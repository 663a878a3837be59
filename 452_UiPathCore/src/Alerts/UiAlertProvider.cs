/*
 * Registers ten notification definitions with the ABP notification manager: three robot status
 * keys, three job status keys, one background job misfire key and three queue transaction failure
 * keys. Each definition is built from its key alone, so none of them carries extra options.
 */
using Abp.Notifications;
using UiPath.Core.Alerts.Model;

namespace UiPath.Core.Alerts
{
    public class UiAlertProvider : NotificationProvider
    {
        /// <summary>
        /// ABP calls this once while it gathers the definitions from its providers, and every key
        /// named here becomes a known notification name.
        /// </summary>
        public override void SetNotifications(INotificationDefinitionContext context)
        {
            context.Manager.Add(new NotificationDefinition(RobotStatusNotification.RobotStatusAvailableKey));
            context.Manager.Add(new NotificationDefinition(RobotStatusNotification.RobotStatusOfflineKey));
            context.Manager.Add(new NotificationDefinition(RobotStatusNotification.RobotStatusNotRespondingKey));
            context.Manager.Add(new NotificationDefinition(JobStatusNotificationData.JobStartedKey));
            context.Manager.Add(new NotificationDefinition(JobStatusNotificationData.JobFaultedKey));
            context.Manager.Add(new NotificationDefinition(JobStatusNotificationData.JobSucceededKey));
            // The key constants live on the notification data types, so renaming a constant there
            // changes the registered name as well.
            context.Manager.Add(new NotificationDefinition(BackgroundJobNotificationData.BackgroundJobMisfiredKey));
            context.Manager.Add(new NotificationDefinition(QueueTransactionStatusNotificationData.QueueTransactionStatusFailedWithBusinessExceptionKey));
            context.Manager.Add(new NotificationDefinition(QueueTransactionStatusNotificationData.QueueTransactionStatusAbandonedKey));
            context.Manager.Add(new NotificationDefinition(QueueTransactionStatusNotificationData.QueueTransactionStatusFailedWithAplicationExceptionKey));
        }
    }
}
