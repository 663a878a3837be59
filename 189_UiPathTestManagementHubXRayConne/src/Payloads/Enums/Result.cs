/*
 * Outcome values; None, the default 0, comes before Passed and Failed.
 */
namespace UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;


public enum Result
{
    None,
    Passed,
    Failed
}
