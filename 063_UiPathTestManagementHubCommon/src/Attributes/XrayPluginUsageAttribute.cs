/*
 * Third-party usage marker for the Xray plugin; adds nothing to its base.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

public class XrayPluginUsageAttribute : ThirdPartyUsageAttribute
{
}
