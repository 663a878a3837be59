/*
 * States of a run, numbered from 1, so the default zero has no name.
 */
namespace UiPath.TestManagementHub.Studio.Abstractions.Enums;

public enum ExecutionStatus
{
    Pending = 1,
    Running = 2,
    Cancelling = 3,
    Finished = 4,
    Cancelled = 5
}
