/*
 * The source of a test set. Its values are pinned explicitly to 0, 1 and 2.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

public enum TestSetSourceType
{
    User = 0,

    ExternalTool = 1,

    Transient = 2,
}
