/*
 * Declares one asynchronous method that takes a CreateTestExecutionNotification message and
 * completes without a result.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITestExecutionNotificationFacade
{
    Task CreateAndPublishNotificationAsync(CreateTestExecutionNotification message);
}
