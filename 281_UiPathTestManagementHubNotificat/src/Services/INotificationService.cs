/*
 * Defines one asynchronous operation that publishes a SendNotification message.
 */
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Notification.Abstractions.Services;

public interface INotificationService
{
    ValueTask PublishNotificationAsync(SendNotification message);
}
