/*
 * Third-party usage marker for Studio; adds nothing to its base class.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

public class StudioUsageAttribute : ThirdPartyUsageAttribute
{
}
