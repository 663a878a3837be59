/*
 * Where a run started; the values start at 1, so the default zero has no name.
 */
namespace UiPath.TestManagementHub.Studio.Abstractions.Enums;

public enum ExecutionSource
{
    TestManager = 1,
    Orchestrator = 2,
    ThirdParty = 3,
    Studio = 4
}
