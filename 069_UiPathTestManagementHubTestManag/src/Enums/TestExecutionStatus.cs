/*
 * Execution states numbered 1 to 5; zero, the default, names none of them.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

public enum TestExecutionStatus
{
    Pending = 1,
    Running = 2,
    Cancelling = 3,
    Finished = 4,
    Cancelled = 5
}
