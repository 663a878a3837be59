/*
 * Registers one notification definition for each entry of NotificationNames.All, built from the
 * name alone, so these definitions set nothing beyond their names.
 */
using Abp.Localization;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Alerts.Model;

namespace UiPath.Orchestrator.Core.Alerts
{
    public class UiAlertProvider : NotificationProvider
    {
        public override void SetNotifications(INotificationDefinitionContext context)
        {
            foreach (var name in NotificationNames.All)
            {
                context.Manager.Add(new NotificationDefinition(name));
            }
        }
    }
}
