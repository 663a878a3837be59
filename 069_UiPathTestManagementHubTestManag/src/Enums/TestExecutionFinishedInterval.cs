/*
 * Look-back windows for finished executions, from the last hour to the last thirty days.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

public enum TestExecutionFinishedInterval
{
    LastHour = 1,
    LastDay = 2,
    LastWeek = 3,
    Last30Days = 4
}
