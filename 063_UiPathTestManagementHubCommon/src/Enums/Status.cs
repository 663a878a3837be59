/*
 * Job states stored as short and numbered from 1, so zero is no member.
 */
namespace UiPath.TestManagementHub.Common.Enums;

public enum Status : short
{
    Created = 1,

    Queued = 2,

    InProgress = 3,

    Completed = 4,

    Failed = 5,
}
