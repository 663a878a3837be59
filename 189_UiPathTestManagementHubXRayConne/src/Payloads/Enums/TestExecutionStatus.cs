/*
 * Execution lifecycle states numbered 1 to 5, so 0 names no state.
 */
namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;


public enum TestExecutionStatus
{
    Pending = 1,
    Running = 2,
    Cancelling = 3,
    Finished = 4,
    Cancelled = 5
}
