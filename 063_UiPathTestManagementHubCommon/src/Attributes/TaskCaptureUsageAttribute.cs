/*
 * Third-party usage marker for Task Capture; adds nothing to its base.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

public class TaskCaptureUsageAttribute : ThirdPartyUsageAttribute
{
}
