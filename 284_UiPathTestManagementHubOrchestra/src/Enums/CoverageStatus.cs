/*
 * The states of coverage. Disabled is 0 and therefore the default value.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

public enum CoverageStatus
{
    Disabled,
    Pending,
    Processing,
    Completed,
}
