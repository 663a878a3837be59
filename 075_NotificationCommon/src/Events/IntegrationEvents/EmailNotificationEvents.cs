/*
 * Declares an integration event with no members, built through IntegrationEvent's parameterless
 * constructor.
 */
using UiPath.EventBus.Events;

namespace Notification.Common.Events.IntegrationEvents;

public class EmailNotificationEvents : IntegrationEvent
{
    public EmailNotificationEvents()
    {
    }
}
