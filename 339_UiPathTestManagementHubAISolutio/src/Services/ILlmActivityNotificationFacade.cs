/*
 * Declares one async operation that builds and publishes a test-case generation notification.
 */
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;

namespace UiPath.TestManagementHub.AISolutions.Services;

public interface ILlmActivityNotificationFacade
{
    Task CreateAndPublishNotificationAsync(LlmTestCasesGenerationNotification message);
}
